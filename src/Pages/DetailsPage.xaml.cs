/*
 * Shows one item chosen by the ID in the navigation query string. On navigation the page starts
 * loading that ID and binds ListBoxDetailsItem to its view model's DetailItem, which fills in when
 * the download completes. The info button shows a reused AboutPrompt whose ImageAboutControl body
 * is bound to the same collection. When the prompt closes, the item is requested again. The save
 * button renders ContentPanel as a JPEG into the media library and then opens the photo chooser.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;
using Microsoft.Phone.Controls;

using ZenriVik.ViewModels;
using ZenriVik.Models;
using Microsoft.Xna.Framework.Media;
using Microsoft.Phone.Tasks;
using System.Windows.Controls;
using System.IO;
using System.Collections.ObjectModel;
using ZenriVik.Pages;
using Coding4Fun.Phone.Controls;
using System.Windows.Resources;
using System.Xml;
using Microsoft.Phone.Net.NetworkInformation;

namespace ZenriVik
{
    /// <summary>
    /// 显示详细页面
    /// </summary>
    public partial class DetailsPage : PhoneApplicationPage
    {
        /// <summary>
        /// This field is overwritten by each TryGetValue below, which sets it to null when ID is
        /// absent.
        /// </summary>
        protected string SelectedID = "";
        public ObservableCollection<ItemModel> DetailItem = new ObservableCollection<ItemModel>();
        /// <summary>
        /// There is one view model per page, so DetailItem stays the same collection across
        /// reloads.
        /// </summary>
        public ItemViewModel ItemViewModel = new ItemViewModel();

        /// <summary>
        /// The prompt and its body control are created once and reused each time the info button is
        /// pressed.
        /// </summary>
        public AboutPrompt p = new AboutPrompt();
        public ImageAboutControl IAC = new ImageAboutControl();

        public DetailsPage()
        {
            InitializeComponent();
            // This subscribes once per page, so every close of the prompt triggers a reload.
            p.Completed += AboutPrompt_Completed;

            App.CateContentViewModel.LoadCateContentXmlData("http://www.wallpaper-site.example/Xml/Items.xml");
        }

        /// <summary>
        /// 重载导航到事件
        /// </summary>
        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            try
            {
                if (this.NavigationContext.QueryString.TryGetValue("ID", out SelectedID))
                {
                    // The ID is parsed and written back, so "ID=12" requests "...?ID=12". Text
                    // that is not numeric throws FormatException, which is shown in a message box,
                    // and the list is left unbound.
                    this.ItemViewModel.LoadDetailItemData("http://www.wallpaper-site.example/Api/Item.php?ID=" + int.Parse(SelectedID));
                    // Binding right after starting the asynchronous load works because items added
                    // to DetailItem later raise collection change events.
                    this.ListBoxDetailsItem.ItemsSource = this.ItemViewModel.DetailItem;
                }
            }
            catch (Exception xx) { MessageBox.Show(MessagePub.GetMessage(xx)); }
        }

        private void ApplicationBarIconButtonInfo_Click(object sender, EventArgs e)
        {
            p.Title = "壁纸信息";    
            try
            {
                if (this.NavigationContext.QueryString.TryGetValue("ID", out SelectedID))
                {
                    // No load happens here; the prompt shows whatever DetailItem currently holds.
                    this.IAC.ListBoxAbout.ItemsSource = this.ItemViewModel.DetailItem;
                }
            }
            catch (Exception xx) { MessageBox.Show(MessagePub.GetMessage(xx)); }

            p.Body = IAC;
            p.Show();
        }

        private void AboutPrompt_Completed(object sender, PopUpEventArgs<object, PopUpResult> e)
        {
            try
            {
                if (this.NavigationContext.QueryString.TryGetValue("ID", out SelectedID))
                {
                    // Reloading after the pop-up closes replaces the contents of the same
                    // DetailItem collection the page list is bound to.
                    this.ItemViewModel.LoadDetailItemData("http://www.wallpaper-site.example/Api/Item.php?ID=" + int.Parse(SelectedID));
                    // This assigns the same collection again, which is already bound from the info
                    // button.
                    this.IAC.ListBoxAbout.ItemsSource = this.ItemViewModel.DetailItem;
                }
            }
            catch (Exception xx) { MessageBox.Show(MessagePub.GetMessage(xx)); }
            p.Body = IAC;
        }


        private void ApplicationBarIconButtonBack_Click(object sender, EventArgs e)
        {
            //返回
            if (NavigationService.CanGoBack)
            {
                this.NavigationService.GoBack();
            }
        }
        private void ApplicationBarIconButtonHome_Click(object sender, System.EventArgs e)
        {
            // This navigates forward to a new MainPage rather than going back through the stack.
            NavigationService.Navigate(new Uri("/MainPage.xaml", UriKind.Relative));
        }

        private void ApplicationBarIconButtonSave_Click(object sender, EventArgs e)
        {
            SaveToMediaLibrary(this.ContentPanel, "MediaLibraryImage");
        }

        /// <summary>
        /// 保存到媒体库
        /// </summary>
        /// <param name="element"></param>
        /// <param name="title"></param>
        public static void SaveToMediaLibrary(FrameworkElement element, string title)
        {
            try
            {
                // This renders the element's current visual tree, so the saved image is what
                // ContentPanel shows at the time of the click.
                WriteableBitmap bitmap = new WriteableBitmap(element, null);

                MemoryStream stream = new MemoryStream();
                // The actual size is truncated to whole pixels; the arguments are orientation 0
                // and JPEG quality 100.
                bitmap.SaveJpeg(stream, (int)element.ActualWidth, (int)element.ActualHeight, 0, 100);
                // The stream is rewound so SavePicture reads the JPEG from its start and not from
                // the end left by the write.
                stream.Seek(0, SeekOrigin.Begin);
                
                MediaLibrary library = new MediaLibrary();
                // The title is fixed by the caller, so every save uses the name
                // "MediaLibraryImage.jpg".
                string filename = title + ".jpg";
                library.SavePicture(filename, stream);             
                MessageBox.Show("已经保存到您手机的媒体库！", "完成", MessageBoxButton.OK);

                PhotoChooserTask task = new PhotoChooserTask();
                task.Show();
                task.Completed += new EventHandler<PhotoResult>(photoChooserTask_Completed);

            }
            catch
            {
                // Any failure in rendering, saving or opening the chooser shows this one message.
                MessageBox.Show("There was an error. Please disconnect your phone from the computer before saving.", "Cannot save", MessageBoxButton.OK);
            }
        }

        private static void photoChooserTask_Completed(object sender, PhotoResult e)
        {
            // Cancelled or failed choices are ignored.
            if (e.TaskResult == TaskResult.OK)
            {
                BitmapImage image = new BitmapImage();
                image.SetSource(e.ChosenPhoto);
            }
        }
    }
}
