/*
 * Shows one page of items for a category. Navigation parameters pick the category and page and are
 * turned into a query on the items web API, which is loaded through a ListViewModel owned by this
 * page instance. The app-bar buttons move between pages by navigating to a new ListPage with
 * changed query values. Tapping an item opens the details page and also places that item in the
 * root frame's DataContext.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using ZenriVik.ViewModels;
using ZenriVik.Models;

namespace ZenriVik
{
    public partial class ListPage : PhoneApplicationPage
    {

        #region Construct
        public ListPage()
        {
            InitializeComponent();

        }


        #endregion 


        #region Event Handlers
        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            String url = "";
            // All three query values must be present and numeric; a missing key or a value
            // int.Parse cannot read throws here.
            CategoryID = int.Parse(this.NavigationContext.QueryString["CategoryID"]);
            NowPage = int.Parse(this.NavigationContext.QueryString["NowPage"]);
            PerPage = int.Parse(this.NavigationContext.QueryString["PerPage"]);
            // Only category 0 gets a title set here; other categories keep the title from the
            // XAML.
            if (CategoryID == 0)
            {
                PageTitle.Text = "最新";
            }

            
            url = "?CategoryID=" + CategoryID + "&NowPage=" + NowPage +"&PerPage="+PerPage;


            // The view model belongs to this page instance, so once its first load has finished,
            // coming back to the page finds IsDataLoaded set and rebinds without reloading.
            if (!ListViewModel.IsDataLoaded)
            {
                ListViewModel.LoadItemsListData("http://www.imagesite.example/Api/Items.php" + url);
            }
            this.ListBoxItems.ItemsSource = ListViewModel.ItemsList;
                   
        }

        private void ApplicationBarIconButtonNext_Click(object sender, EventArgs e)
        {
            try
            {
                // Each page step is a new navigation, so Back retraces the earlier pages; PerPage
                // is reset to 9 whatever it was before.
                NowPage++;
                PerPage = 9;
                this.NavigationService.Navigate(new System.Uri("/Pages/ListPage.xaml?CategoryID=" + CategoryID + "&NowPage=" + NowPage + "&PerPage="+PerPage.ToString(), UriKind.Relative));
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
                // NowPage never goes below 0, so on page 0 Prev navigates to page 0 again.
                if (NowPage != 0) { NowPage--; }
                PerPage = 9;
                this.NavigationService.Navigate(new System.Uri("/Pages/ListPage.xaml?CategoryID=" + CategoryID + "&NowPage=" + NowPage + "&PerPage=" + PerPage.ToString(), UriKind.Relative));
            }
            catch (Exception ex)
            {
                MessageBox.Show(MessagePub.GetMessage(ex));
            }
        }

        private void ListBoxItems_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            if (this.ListBoxItems.SelectedIndex == -1) { return; }
           
            int id = ((ItemModel)this.ListBoxItems.SelectedItem).ID;


            // The selected item is also put in the frame's DataContext for the details page.
            // Resetting the selection to -1 lets the same item be picked again; that reset
            // re-enters this handler, which returns at the check above.
            this.NavigationService.Navigate(new System.Uri("/Pages/DetailsPage.xaml?ID=" + id , UriKind.Relative));
            var phoneApplicationFrame = Application.Current.RootVisual as System.Windows.FrameworkElement;
            phoneApplicationFrame.DataContext = this.ListBoxItems.SelectedItem;
            this.ListBoxItems.SelectedIndex = -1;

        }
        #endregion

        private void ApplicationBarIconButtonHome_Click(object sender, EventArgs e)
        {
            this.NavigationService.Navigate(new System.Uri("/MainPage.xaml" , UriKind.Relative));
        }

        #region Properties
        public ObservableCollection<ItemModel> DetailItem = new ObservableCollection<ItemModel>();
        public ListViewModel ListViewModel = new ListViewModel();
        #endregion

        
        #region Parameters
        int CategoryID;
        int NowPage;
        int PerPage = 9;
        #endregion
    }
}
