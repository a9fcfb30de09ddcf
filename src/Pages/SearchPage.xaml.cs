/*
 * Searches items by keyword and shows the results with paging that loads more as the user scrolls,
 * plus a banner ad at the bottom. The search button navigates to this same page with the trimmed,
 * escaped keyword and page 0. OnNavigatedTo then loads that page into the page's own
 * ListViewModel, shows a progress overlay on first load, and starts a one-second timer that hides
 * the overlay after two ticks. When the list loads, its ScrollViewer's ScrollStates group is
 * hooked once; when scrolling stops within three viewport heights of the end, the next page index
 * is worked out from the item count and that page is loaded. With no Keyword in the query, the
 * page only hides the overlay.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using ZenriVik.ViewModels;
using Coding4Fun.Phone.Controls;

using System.Windows.Media;

using System.Windows.Threading;
using System.Windows.Controls.Primitives;

using Com.MSN.Ads.WindowsPhone7.SDK.View;

namespace ZenriVik.Pages
{
    public partial class SearchPage : PhoneApplicationPage
    { 
        /// <summary>
        /// Belongs to this page instance, so every new search navigation starts from an empty view
        /// model.
        /// </summary>
        public ListViewModel ListViewModel = new ListViewModel();

        //当前页数
        int NowPage;
        //分页大小
        int PerPage = 6;
        //搜索关键词
        string KeyWord = "";

        /// <summary>
        /// Set once in ListBoxItems_Loaded and read by the scroll-state handler to measure how
        /// close the view is to the end of the list.
        /// </summary>
        private ScrollViewer _scrollViewer;
        /// <summary>
        /// Becomes true after the first successful hookup, so later Loaded events skip it.
        /// </summary>
        private bool _isHookedScrollEvents;

        DispatcherTimer timer;
        /// <summary>
        /// Countdown for the overlay timer. OnNavigatedTo sets it to 2 before any tick runs.
        /// </summary>
        int TotalSec = 3;

        // Constructor
        public SearchPage()
        {
            InitializeComponent();

            // Load_AD
            Load_AD();
        }


        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            string parameters = "";

            try
            {
                // When the key is absent, as when MainPage opens search without a query,
                // TryGetValue leaves KeyWord null and only the overlay is hidden.
                if (this.NavigationContext.QueryString.TryGetValue("Keyword", out KeyWord))
                {
                    this.TextBoxKeyWord.Text = KeyWord;
                    // A missing or non-numeric NowPage or PerPage throws here. The catch shows the
                    // message, and no load, overlay or timer starts.
                    NowPage = int.Parse(this.NavigationContext.QueryString["NowPage"]);
                    PerPage = int.Parse(this.NavigationContext.QueryString["PerPage"]);
                    // The keyword is escaped, so its own & or = stay in it.
                    parameters = "?Keyword=" + Uri.EscapeDataString(KeyWord) + "&NowPage=" + NowPage + "&PerPage=" + PerPage;

                    if (ListViewModel.IsDataLoaded == false)
                    {
                        //加载搜素结果
                        ListViewModel.LoadItemsListData("http://www.catalog.example/Api/SearchItems.php" + parameters);

                        // Shown only when a load was started. The timer below runs in both cases
                        // and is what hides the overlay.
                        this.progressOverlay.Show();
                    }

                    timer = new DispatcherTimer();
                    timer.Interval = new TimeSpan(0, 0, 1);
                    timer.Tick += new EventHandler(Timer_CountDown);
                    timer.Start();
                    // Set after Start, but no tick can run until this handler returns on the UI
                    // thread. Tick one lowers 2 to 1, and tick two stops the timer and hides the
                    // overlay, about two seconds after navigation.
                    TotalSec = 2;

                    this.ListBoxItems.ItemsSource = ListViewModel.ItemsList;
                }
                else
                {
                    this.progressOverlay.Hide();
                }
            }
            catch (Exception exception)
            {
                MessageBox.Show(MessagePub.GetMessage(exception));
            }
        }



        /// <summary>
        /// Walks down through each element's first child only and returns the first element of type
        /// T on that chain. It returns null once the chain reaches null.
        /// </summary>
        private T FindVisualChild<T>(DependencyObject element) where T : class
        {
            while (element != null)
            {
                if (element is T)
                {
                    return (element as T);
                }
                element = VisualTreeHelper.GetChild(element, 0);
            }
            return null;
        }

       
        /// <summary>
        /// Returns the first group whose Name matches exactly. It returns null for a null element
        /// or when no group matches.
        /// </summary>
        private VisualStateGroup FindVisualState(FrameworkElement element, string name)
        {
            if (element == null)
                return null;

            System.Collections.IList groups = VisualStateManager.GetVisualStateGroups(element);
            foreach (VisualStateGroup group in groups)
            {
                if (group.Name == name)
                    return group;
            }

            return null;
        }



        /// <summary>
        /// Hooks the list's scroll states once: the ScrollViewer, then the "ScrollStates" group of
        /// its first child.
        /// </summary>
        private void ListBoxItems_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire again when the list re-enters the visual tree. Without this flag the
            // handler would be added twice, and every stop would trigger two loads.
            if (_isHookedScrollEvents) return;
            _scrollViewer = FindVisualChild<ScrollViewer>(this.ListBoxItems);
            VisualStateGroup visualStateGroup = FindVisualState(VisualTreeHelper.GetChild(_scrollViewer, 0) as FrameworkElement, "ScrollStates");
            visualStateGroup.CurrentStateChanged += visualStateGroup_CurrentStateChanged;
            _isHookedScrollEvents = true;
        }

        private void visualStateGroup_CurrentStateChanged(object sender, VisualStateChangedEventArgs e)
        {
            string sNewState = e.NewState.Name;
            // Acts only when scrolling comes to rest, so a load is considered once per scroll and
            // not on every offset change.
            if (sNewState == "NotScrolling")
            {
                // ExtentHeight minus VerticalOffset is the content height from the top of the
                // viewport to the end. With an extent of 2000, an offset of 900 and a viewport of
                // 400, that is 1100, which is under the 1200 threshold, so a load is tried.
                double marginFromBottomToExtent = _scrollViewer.ExtentHeight - _scrollViewer.VerticalOffset;
                double threeScreenHeights = _scrollViewer.ViewportHeight * 3;

                if (marginFromBottomToExtent <= threeScreenHeights)
                {
                    string parameters = "";

                    try
                    {
                        // Keyword and PerPage are read again from the current query on each stop,
                        // not taken from the fields.
                        KeyWord = this.NavigationContext.QueryString["Keyword"];
                        PerPage = int.Parse(this.NavigationContext.QueryString["PerPage"]);
                        // The page after those loaded so far, which the view model appends. It is
                        // asked for once the first page is in and while every page came back full.
                        NowPage = ListViewModel.ListCount / PerPage;
                        parameters = "?Keyword=" + Uri.EscapeDataString(KeyWord) + "&NowPage=" + NowPage + "&PerPage=" + PerPage;

                        // With PerPage 6, 12 loaded items request NowPage 2 because 12 % 6 is 0.
                        // With 15 items the remainder is 3, meaning the last page came back short,
                        // so nothing more is fetched. A PerPage of 0 makes the division above
                        // throw, and the catch reports it.
                        if (ListViewModel.IsDataLoaded == true && ListViewModel.ListCount % PerPage == 0)
                        {
                            //加载搜素结果
                            ListViewModel.LoadItemsListData("http://www.catalog.example/Api/SearchItems.php" + parameters);
                        }

                        this.ListBoxItems.ItemsSource = ListViewModel.ItemsList;
                    }
                    catch (Exception exception)
                    {
                        MessageBox.Show(MessagePub.GetMessage(exception));
                    }
                }
            }
        }


        /// <summary>
        /// Lowers TotalSec while it is above 1. On the first tick that finds it at 1 or below, it
        /// stops the timer and hides the overlay.
        /// </summary>
        private void Timer_CountDown(object sender, EventArgs e)
        {
            if (TotalSec > 1)
            {
                TotalSec--;
            }
            else
            {
                timer.Stop();
                this.progressOverlay.Hide();
            }
        }



        private void TextBoxKeyWord_GotFocus(object sender, RoutedEventArgs e)
        {
            // Clears the box on every focus, so a keyword shown from the query is erased as soon
            // as the user taps into the box.
            this.TextBoxKeyWord.Text = "";
        }


        private void RoundButtonSearch_Click(object sender, RoutedEventArgs e)
        {
            //navigate to search page
            try
            {
                // Trimming turns " red shoe " into "red shoe". The navigation below sends it
                // escaped as red%20shoe with NowPage 0 and PerPage 6, and the page's OnNavigatedTo
                // then runs the search.
                KeyWord = this.TextBoxKeyWord.Text.Trim();
                NowPage = 0;
                PerPage = 6;

                NavigationService.Navigate(new Uri("/Pages/SearchPage.xaml?Keyword=" + Uri.EscapeDataString(KeyWord) + "&NowPage=" + NowPage.ToString() + "&PerPage=" + PerPage.ToString(), UriKind.Relative));
            }
            catch (Exception exception)
            {
                MessageBox.Show(MessagePub.GetMessage(exception));
            }
        }

        private void ListBoxItems_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The guard absorbs the second SelectionChanged raised by the reset to -1 at the end.
            if (ListBoxItems.SelectedIndex == -1) return;

            int iID = ((ZenriVik.Models.ItemModel)ListBoxItems.SelectedItem).ID;

            //navigate to detail page
            NavigationService.Navigate(new Uri("/Pages/DetailsPage.xaml?ID=" + iID.ToString(), UriKind.Relative));

            //set the selected item as the datacontext
            FrameworkElement root = Application.Current.RootVisual as FrameworkElement;
            // Read before the reset clears SelectedItem, so the root DataContext receives the
            // tapped item.
            root.DataContext = this.ListBoxItems.SelectedItem;

            //set selected item to null
            ListBoxItems.SelectedIndex = -1;
        }

        private void RoundButtonHome_Click(object sender, EventArgs e)
        {
            NavigationService.Navigate(new Uri("/MainPage.xaml", UriKind.Relative));
        }



        /// <summary>
        /// Runs from the constructor: one ad control per page instance, placed in row 1 of
        /// LayoutRoot at the bottom, with every handler attached before LoadAd sends the request.
        /// </summary>
        public void Load_AD()
        {
            String publisherId = "YOUR_SEARCH_PAGE_PUBLISHER_ID";
            Thickness margin = new Thickness(0, 0, 0, 0);

            Com.MSN.Ads.WindowsPhone7.SDK.View.AdControl adControl = new Com.MSN.Ads.WindowsPhone7.SDK.View.AdControl(this);
            adControl.VerticalAlignment = VerticalAlignment.Bottom;
            adControl.InitAd(margin, publisherId);

            adControl.AdReveiceEvent += new AdReveiceHandler(adControl_AdReveiceEvent);
            adControl.AdFailedEvent += new AdFailedHandler(adControl_AdFailedEvent);

            adControl.LeaveApplicationEvent += new LeaveApplicationHandler(LeaveApplicationHandler);

            adControl.PresentScreenEvent += new PresentScreenHandler(adControl_PresentScreenEvent);
            adControl.DismissScreenEvent += new DismissScreenHandler(adControl_DismissScreenEvent);

            Grid.SetRow(adControl, 1);
            this.LayoutRoot.Children.Add(adControl);

            adControl.LoadAd();
        }

        /// <summary>
        /// This handler and the four below are empty, so ad events leave the search page unchanged.
        /// </summary>
        public void adControl_AdReveiceEvent(AdControl adControl)
        {
            //广告控件收到广告
        }

        public void adControl_PresentScreenEvent(AdControl adControl)
        {
            //点击广告控件，打开内置webbroswer落地页
        }

        public void adControl_DismissScreenEvent(AdControl adControl)
        {
            //点击广告控件，关闭内置webbroswer落地页
        }

        public void adControl_AdFailedEvent(ErrorCode errorCode, AdControl adControl)
        {
            //广告控件广告调用失败,返回ErrorCode(错误码)
        }

        public void LeaveApplicationHandler(AdControl adControl)
        {
            //用户点击广告之后打开WebBrowser控件，离开应用
        }
    }
}
