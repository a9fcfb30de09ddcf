/*
 * Home page. When it loads and a network connection is detected, it fills four list boxes
 * (categories, recommended items, new items and topics) from view models that live on App and are
 * shared across the app. Each view model is fetched only if it has not loaded before. Tapping a
 * list entry navigates to a details or list page, passes the entry's ID in the query string and
 * puts the tapped item on the root visual's DataContext. Round buttons reload the recommended or
 * new lists, open search, open the first page of the recommended or full item lists, or quit.
 * Every action that needs the network first calls IsNetworkAvailable and throws when it answers
 * false, so its own catch shows the message box.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Coding4Fun.Phone.Controls;

using Microsoft.Xna.Framework;

namespace ZenriVik
{
    public partial class MainPage : PhoneApplicationPage
    {
        // Constructor
        public MainPage()
        {
            InitializeComponent();

            // event handler for page load
            this.Loaded += new RoutedEventHandler(MainPage_Loaded);


        }


        /// <summary>
        /// This runs on every Loaded event, including when the user comes back to this page. The
        /// IsDataLoaded checks keep the shared view models from fetching again, while the
        /// ItemsSource assignments still run each time to rebind the lists. Lists bound before an
        /// exception stay bound.
        /// </summary>
        private void MainPage_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (IsNetworkAvailable() == true)
                {
                    //读取数据
                    if (App.CateContentViewModel.IsDataLoaded == false)
                    {
                        // Each load call sits right before the binding of its own list, so the
                        // collection bound next is the one this view model fills.
                        App.CateContentViewModel.LoadCateContentXmlData("http://www.catalog.example/Api/CategoriesContent.php");
                    }

                    this.ListBoxCategories.ItemsSource = App.CateContentViewModel.CateContentList;

                    if (App.RecommendedViewModel.IsDataLoaded == false)
                    {
                        App.RecommendedViewModel.LoadItemsListData("http://www.catalog.example/Api/RecommendedItems.php");
                    }

                    this.ListBoxRecommendedItems.ItemsSource = App.RecommendedViewModel.RecommendedItemsList;

                    if (App.ListViewModel.IsDataLoaded == false)
                    {
                        App.ListViewModel.LoadItemsListData("http://www.catalog.example/Api/Items.php");
                    }

                    this.ListBoxNewItems.ItemsSource = App.ListViewModel.ItemsList;

                    if (App.TopicsViewModel.IsDataLoaded == false)
                    {
                        App.TopicsViewModel.LoadTopicXmlData("http://www.catalog.example/Api/Topics.php");
                    }

                    this.ListBoxTopics.ItemsSource = App.TopicsViewModel.TopicsList; 
                }
                else
                {
                    // Thrown on purpose, so the no-network case reaches the same catch and message
                    // box as any load error.
                    throw new Exception("无法连接网络。请检查您的网络连接。");
                }
            }
            catch (Exception exception)
            {
                // MessagePub.GetMessage turns the exception into the text shown. The page stays
                // open with whatever lists were already bound.
                MessageBox.Show(MessagePub.GetMessage(exception));
            }
        }


        private void ListBoxRecommendedItems_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Resetting SelectedIndex to -1 at the end raises SelectionChanged a second time. This
            // guard makes that second call return at once, and the reset also lets the same item
            // be tapped again.
            if (ListBoxRecommendedItems.SelectedIndex == -1) return;

            // The cast expects this list to hold ItemModel objects. An ID of 42, for example,
            // navigates to DetailsPage.xaml?ID=42.
            int iID = ((ZenriVik.Models.ItemModel)ListBoxRecommendedItems.SelectedItem).ID;

            //navigate to detail page
            NavigationService.Navigate(new Uri("/Pages/DetailsPage.xaml?ID=" + iID.ToString(), UriKind.Relative));

            //set the selected item as the datacontext
            FrameworkElement root = Application.Current.RootVisual as FrameworkElement;
            // This must run before SelectedIndex is reset, because SelectedItem is null after
            // that. The root visual's DataContext then carries the tapped item past this page.
            root.DataContext = this.ListBoxRecommendedItems.SelectedItem;

            //set selected item to null
            ListBoxRecommendedItems.SelectedIndex = -1;
        }

        /// <summary>
        /// Follows the same guard, navigate, set DataContext, reset order as the recommended list,
        /// for the new-items list.
        /// </summary>
        private void ListBoxNewItems_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (ListBoxNewItems.SelectedIndex == -1) return;

            int iID = ((ZenriVik.Models.ItemModel)ListBoxNewItems.SelectedItem).ID;

            //navigate to detail page
            NavigationService.Navigate(new Uri("/Pages/DetailsPage.xaml?ID=" + iID.ToString(), UriKind.Relative));

            //set the selected item as the datacontext
            FrameworkElement root = Application.Current.RootVisual as FrameworkElement;
            root.DataContext = this.ListBoxNewItems.SelectedItem;

            //set selected item to null
            ListBoxNewItems.SelectedIndex = -1;
        }

        /// <summary>
        /// Checks only the network and passes no query, so SearchPage opens without a keyword.
        /// </summary>
        private void RoundButtonSearch_Click(object sender, RoutedEventArgs e)
        {
            //navigate to search page
            try
            {
                if (IsNetworkAvailable() == true)
                {
                    NavigationService.Navigate(new Uri("/Pages/SearchPage.xaml", UriKind.Relative));
                }
                else
                {
                    throw new Exception("无法连接网络。请检查您的网络连接。");
                }
            }
            catch (Exception exception)
            {
                MessageBox.Show(MessagePub.GetMessage(exception));
            }
        }

        /// <summary>
        /// Unbinds the list, empties and refills the shared collection, then rebinds. If the load
        /// throws, ItemsSource stays null until the next reload or page load.
        /// </summary>
        private void RoundButtonReload_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (IsNetworkAvailable() == true)
                {
                    this.ListBoxRecommendedItems.ItemsSource = null;
                    // The view model appends each load, so the old entries go before the fresh one.
                    App.RecommendedViewModel.RecommendedItemsList.Clear();

                    App.RecommendedViewModel.LoadItemsListData("http://www.catalog.example/Api/RecommendedItems.php");

                    this.ListBoxRecommendedItems.ItemsSource = App.RecommendedViewModel.RecommendedItemsList;
                }
                else
                {
                    throw new Exception("无法连接网络。请检查您的网络连接。");
                }
            }
            catch (Exception exception)
            {
                MessageBox.Show(MessagePub.GetMessage(exception));
            }
        }

        private void RoundButtonMore_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (IsNetworkAvailable() == true)
                {
                    int IsRecommended = 1;
                    int NowPage = 0;
                    int PerPage = 6;
                    // With the values above this builds ?IsRecommended=1&NowPage=0&PerPage=6, the
                    // first page of six. RecommendedListPage reads these three keys back from its
                    // query.
                    string parameters = "?IsRecommended=" + IsRecommended + "&NowPage=" + NowPage + "&PerPage=" + PerPage;

                    //navigate to recommended list page
                    NavigationService.Navigate(new Uri("/Pages/RecommendedListPage.xaml" + parameters, UriKind.Relative));
                }
                else
                {
                    throw new Exception("无法连接网络。请检查您的网络连接。");
                }
            }
            catch (Exception exception)
            {
                MessageBox.Show(MessagePub.GetMessage(exception));
            }
        }

        private void RoundButtonQuit_Click(object sender, RoutedEventArgs e)
        {
            Game game = new Game();
            game.Exit();
        }

        /// <summary>
        /// The same unbind, clear, load, rebind sequence as the recommended reload, applied to
        /// App.ListViewModel and the new-items list.
        /// </summary>
        private void RoundButtonNewReload_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (IsNetworkAvailable() == true)
                {
                    this.ListBoxNewItems.ItemsSource = null;
                    App.ListViewModel.ItemsList.Clear();

                    App.ListViewModel.LoadItemsListData("http://www.catalog.example/Api/Items.php");

                    this.ListBoxNewItems.ItemsSource = App.ListViewModel.ItemsList;
                }
                else
                {
                    throw new Exception("无法连接网络。请检查您的网络连接。");
                }
            }
            catch (Exception exception)
            {
                MessageBox.Show(MessagePub.GetMessage(exception));
            }
        }

        private void RoundButtonNewMore_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (IsNetworkAvailable() == true)
                {
                    int CategoryID = 0;
                    int NowPage = 0;
                    int PerPage = 9;
                    // Builds ?CategoryID=0&NowPage=0&PerPage=9. This button sends category 0,
                    // whereas a tapped category sends its own ID with the same paging.
                    string parameters = "?CategoryID=" + CategoryID + "&NowPage=" + NowPage + "&PerPage=" + PerPage;

                    //navigate to list page
                    NavigationService.Navigate(new Uri("/Pages/ListPage.xaml" + parameters, UriKind.Relative));
                }
                else
                {
                    throw new Exception("无法连接网络。请检查您的网络连接。");
                }
            }
            catch (Exception exception)
            {
                MessageBox.Show(MessagePub.GetMessage(exception));
            }
        }

        private void ListBoxCategories_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (ListBoxCategories.SelectedIndex == -1) return;

            // The cast expects CateContentModel items. Category 5, for example, navigates to
            // ListPage.xaml?CategoryID=5&NowPage=0&PerPage=9.
            int iID = ((ZenriVik.Models.CateContentModel)ListBoxCategories.SelectedItem).ID;

            int NowPage = 0;
            int PerPage = 9;

            //navigate to list page
            NavigationService.Navigate(new Uri("/Pages/ListPage.xaml?CategoryID=" + iID.ToString() + "&NowPage=" + NowPage.ToString() + "&PerPage=" + PerPage.ToString() , UriKind.Relative));

            //set the selected item as the datacontext
            FrameworkElement root = Application.Current.RootVisual as FrameworkElement;
            root.DataContext = this.ListBoxCategories.SelectedItem;

            //set selected item to null
            ListBoxCategories.SelectedIndex = -1;
        }

        private void ListBoxTopics_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (ListBoxTopics.SelectedIndex == -1) return;

            // Topic 3, for example, navigates to TopicListPage.xaml?TopicID=3&NowPage=0&PerPage=9,
            // the first page of nine.
            int iID = ((ZenriVik.Models.TopicModel)ListBoxTopics.SelectedItem).ID;

            int NowPage = 0;
            int PerPage = 9;

            //navigate to topic list page
            NavigationService.Navigate(new Uri("/Pages/TopicListPage.xaml?TopicID=" + iID.ToString() + "&NowPage=" + NowPage.ToString() + "&PerPage=" + PerPage.ToString(), UriKind.Relative));

            //set the selected item as the datacontext
            FrameworkElement root = Application.Current.RootVisual as FrameworkElement;
            root.DataContext = this.ListBoxTopics.SelectedItem;

            //set selected item to null
            ListBoxTopics.SelectedIndex = -1;
        }


        /// <summary>
        /// Returns true only when the framework reports a network and the phone's interface type is
        /// something other than None. If either check fails, it returns false.
        /// </summary>
        private bool IsNetworkAvailable()
        {
            if (System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable() == true)
            {
                if (Microsoft.Phone.Net.NetworkInformation.NetworkInterface.NetworkInterfaceType == Microsoft.Phone.Net.NetworkInformation.NetworkInterfaceType.None)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            else
            {
                return false;
            }
        }
    }
}
