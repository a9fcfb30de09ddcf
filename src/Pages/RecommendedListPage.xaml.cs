/*
 * Shows one page of recommended items, with a banner ad at the bottom. Each navigation to this
 * page reads IsRecommended, NowPage and PerPage from the query, loads that page into the page's
 * own ListViewModel and binds the list. Next and Prev navigate to this same page with NowPage
 * moved by one, so paging happens through new navigations instead of reloading in place. Home
 * returns to MainPage, and tapping an item opens its details page.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using ZenriVik.ViewModels;
using Coding4Fun.Phone.Controls;

using System.Windows.Threading;

using System.Windows.Controls.Primitives;

using Com.MSN.Ads.WindowsPhone7.SDK.View;

namespace ZenriVik
{
    public partial class RecommendedListPage : PhoneApplicationPage
    {
        /// <summary>
        /// Belongs to this page instance, unlike the app-wide view models MainPage binds to, so
        /// each navigation here loads its own page of results.
        /// </summary>
        public ListViewModel ListViewModel = new ListViewModel();

        //是否推荐
        int IsRecommended = 1;
        //当前页数
        int NowPage;
        //分页大小
        int PerPage = 6;

        // Constructor
        public RecommendedListPage()
        {
            InitializeComponent();

            // Load_AD
            Load_AD();
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            string parameters = "";

            // If any of the three keys is missing, a KeyNotFoundException is thrown; a non-numeric
            // value throws a FormatException. Both go to the catch and leave the list unbound.
            try
            {
                //获取url中的参数
                IsRecommended = int.Parse(this.NavigationContext.QueryString["IsRecommended"]);
                NowPage = int.Parse(this.NavigationContext.QueryString["NowPage"]);
                PerPage = int.Parse(this.NavigationContext.QueryString["PerPage"]);
                // For example, NowPage 2 with the default values gives
                // ?IsRecommended=1&NowPage=2&PerPage=6, which is appended to the recommended-items
                // endpoint.
                parameters = "?IsRecommended=" + IsRecommended + "&NowPage=" + NowPage + "&PerPage=" + PerPage;

                //进行初始化设置...
                if (ListViewModel.IsDataLoaded == false)
                {
                    ListViewModel.LoadItemsListData("http://www.catalog.example/Api/RecommendedItems.php" + parameters);
                }

                this.ListBoxItems.ItemsSource = ListViewModel.ItemsList;
            }
            catch (Exception exception)
            {
                MessageBox.Show(MessagePub.GetMessage(exception));
            }
        }

        private void ApplicationBarIconButtonNext_Click(object sender, EventArgs e)
        {
            //重新加载新数据...

            //navigate to next page
            try
            {
                // NowPage still holds the value parsed in OnNavigatedTo, so from page 2 this
                // navigates with NowPage=3. PerPage is set back to 6 whatever the query carried.
                NowPage = NowPage + 1;
                PerPage = 6;
                NavigationService.Navigate(new Uri("/Pages/RecommendedListPage.xaml?IsRecommended=" + IsRecommended.ToString() + "&NowPage=" + NowPage.ToString() + "&PerPage=" + PerPage.ToString(), UriKind.Relative));
            }
            catch (Exception exception)
            {
                MessageBox.Show(MessagePub.GetMessage(exception));
            }
        }

        private void ApplicationBarIconButtonPrev_Click(object sender, EventArgs e)
        {
            //重新加载新数据...

            //navigate to previous page
            try
            {
                // Stops at zero: from page 0 this navigates to page 0 again instead of sending -1.
                if (NowPage != 0)
                {
                    NowPage = NowPage - 1;
                }

                PerPage = 6;
                NavigationService.Navigate(new Uri("/Pages/RecommendedListPage.xaml?IsRecommended=" + IsRecommended.ToString() + "&NowPage=" + NowPage.ToString() + "&PerPage=" + PerPage.ToString(), UriKind.Relative));
            }
            catch (Exception exception)
            {
                MessageBox.Show(MessagePub.GetMessage(exception));
            }
        }

        private void ApplicationBarIconButtonHome_Click(object sender, EventArgs e)
        {
            //navigate to home page
            NavigationService.Navigate(new Uri("/MainPage.xaml", UriKind.Relative));
        }

        private void ListBoxItems_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The guard absorbs the second SelectionChanged raised by the reset to -1 below.
            if (ListBoxItems.SelectedIndex == -1) return;

            int iID = ((ZenriVik.Models.ItemModel)ListBoxItems.SelectedItem).ID;

            //navigate to detail page
            NavigationService.Navigate(new Uri("/Pages/DetailsPage.xaml?ID=" + iID.ToString(), UriKind.Relative));

            //set the selected item as the datacontext
            FrameworkElement root = Application.Current.RootVisual as FrameworkElement;
            // Read before the reset clears SelectedItem, so the root DataContext gets the tapped
            // item and not null.
            root.DataContext = this.ListBoxItems.SelectedItem;

            //set selected item to null
            ListBoxItems.SelectedIndex = -1;
        }
        



        /// <summary>
        /// Called from the constructor, so each page instance gets one ad control. It goes into row
        /// 1 of LayoutRoot, aligned to the bottom with zero margin. Every handler is attached
        /// before LoadAd starts the request, so the receive and failure events already have
        /// targets.
        /// </summary>
        public void Load_AD()
        {
            String publisherId = "YOUR_RECOMMENDED_PAGE_PUBLISHER_ID";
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
        /// This handler and the four below are empty, so receiving, failing, opening or leaving
        /// through an ad changes nothing on this page.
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
