/*
 * Shows one page of a topic's items. The topic ID, page number and page size come from the query
 * string, the topic and item lists download asynchronously, and the item list is bound to the list
 * box. The next and previous buttons navigate to this same page with the page number changed and
 * the size reset to 9, and selecting an item opens its details page.
 */
using System;
using System.Windows;
using Microsoft.Phone.Controls;
using ZenriVik.ViewModels;
using Microsoft.Phone.Tasks;
using ZenriVik.Models;

namespace ZenriVik
{
    public partial class TopicListPage : PhoneApplicationPage
    {
        private int TopicID;
        /// <summary>
        /// Holds the current page number. Next raises it with no upper limit, and Prev lowers it
        /// but stops at 0.
        /// </summary>
        private int NowPage;

        public ZenriVik.ViewModels.TopicsViewModel TopicsViewModel = new ZenriVik.ViewModels.TopicsViewModel();
        public ZenriVik.ViewModels.ListViewModel ListViewModel = new ZenriVik.ViewModels.ListViewModel();

        /// <summary>
        /// This is a default only, because OnNavigatedTo overwrites it from the PerPage query
        /// parameter.
        /// </summary>
        private int PerPage = 9;

        // 构造函数
        public TopicListPage()
        {
            InitializeComponent();
        }

        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            string strPageurl = "";
            try
            {
                // A missing or non-numeric parameter throws here and jumps to the message box,
                // which skips every later step.
                TopicID = int.Parse(this.NavigationContext.QueryString["TopicID"]);
                // These flags stop a revisit of this page instance from downloading and appending
                // the same data again.
                if (!TopicsViewModel.IsDataLoaded)
                {
                    TopicsViewModel.LoadTopicXmlData("http://www.picture-api.example/Api/Topics.php?TopicID=" + TopicID.ToString());
                }

                NowPage = int.Parse(this.NavigationContext.QueryString["NowPage"]);
                PerPage = int.Parse(this.NavigationContext.QueryString["PerPage"]);
                // For example, TopicID 5, page 2 and size 9 give "?TopicID=5&NowPage=2&PerPage=9".
                strPageurl = "?TopicID=" + TopicID + "&NowPage=" + NowPage + "&PerPage=" + PerPage;
                if (!ListViewModel.IsDataLoaded)
                {
                    ListViewModel.LoadItemsListData("http://www.picture-api.example/Api/TopicItems.php" + strPageurl);
                }
                // Binding the collection before its download finishes lets the items appear as
                // they are added.
                ListBoxItems.ItemsSource = ListViewModel.ItemsList;
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(MessagePub.GetMessage(ex));
            }
        }

        private void ApplicationBarIconButtonNext_Click(object sender, EventArgs e)
        {
            try
            {
                NowPage++;
                PerPage = 9;
                NavigationService.Navigate(new Uri("/Pages/TopicListPage.xaml?TopicID=" + TopicID.ToString() + "&NowPage=" + NowPage.ToString() + "&PerPage=" + PerPage.ToString(), UriKind.Relative));
            }
            catch (Exception ex)
            {
                MessageBox.Show(MessagePub.GetMessage(ex));
            }
        }

        private void ApplicationBarIconButtonPrev_Click(object sender, EventArgs e)
        {
            try
            {
                if (NowPage != 0)
                {
                    NowPage--;
                }
                
                PerPage = 9;
                NavigationService.Navigate(new Uri("/Pages/TopicListPage.xaml?TopicID=" + TopicID.ToString() + "&NowPage=" + NowPage.ToString() + "&PerPage=" + PerPage.ToString(), UriKind.Relative));
            }
            catch(Exception ex)
            {
                MessageBox.Show(MessagePub.GetMessage(ex));
            }
        }

        private void ListBoxItems_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Setting SelectedIndex to -1 below raises this event again, and this check ends that
            // second call.
            if (ListBoxItems.SelectedIndex == -1)
            {
                return;
            }
            int id = ((ItemModel)ListBoxItems.SelectedItem).ID;

            NavigationService.Navigate(new Uri("/Pages/DetailsPage.xaml?ID=" + id.ToString(), UriKind.Relative));

            FrameworkElement fe = System.Windows.Application.Current.RootVisual as FrameworkElement;
            fe.DataContext = ListBoxItems.SelectedItem;
            // Clearing the selection lets the same item be tapped again.
            ListBoxItems.SelectedIndex = -1;
        }

        private void ApplicationBarIconButtonHome_Click(object sender, EventArgs e)
        {
            NavigationService.Navigate(new Uri("/MainPage.xaml", UriKind.Relative));
        }
    }
}
