/*
 * Exercises the home page and its helpers against the catalogue PhoneFixture serves through the
 * proxy. It covers the four lists and their reload buttons, and the pages that buttons and taps
 * open with their query strings. It also covers the offline message, the LoadService queue, and
 * the LowProfileImageLoader cache. Last come the view models' parsing and failure handling. Tests
 * that check loaded thumbnails call Device.Wait first, and those that drive a model directly call
 * Device.Settle before asserting.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Phone;
using Xunit;
using ZenriVik.Models;

namespace ZenriVik.Tests
{
    public class HomePageTests
    {
        const string Offline = "提示：无法连接网络。请检查您的网络连接。";

        [Fact]
        public void The_four_lists_load_once_and_come_back_bound()
        {
            PhoneFixture.Launch();
            // After the wait the image fields read as a pixel size rather than an address, which
            // shows the thumbnails have arrived.
            Device.Wait(2);

            Assert.Equal(new[] { "风景", "动物", "城市", "海洋" }, App.CateContentViewModel.CateContentList.Select(c => c.TitleCN));
            Assert.Equal(8, PhoneFixture.Entries("ListBoxRecommendedItems").Length);
            Assert.StartsWith("  [0] image: 24x40 picture | text: 海滩星空", PhoneFixture.Entries("ListBoxNewItems")[0]);
            Assert.Equal("  [2] image: 32x32 picture | text: 蓝色", PhoneFixture.Entries("ListBoxTopics")[2]);

            // Opening a topic and coming back must keep the lists bound without fetching again:
            // the categories still show four entries and the topics model still holds three.
            Device.Tap("ListBoxTopics", 0);
            Device.Back();

            Assert.IsType<MainPage>(Device.Page);
            Assert.Equal(4, PhoneFixture.Entries("ListBoxCategories").Length);
            Assert.Equal(3, App.TopicsViewModel.TopicsList.Count);
        }

        [Fact]
        public void Reload_fetches_each_list_afresh_showing_each_entry_once()
        {
            PhoneFixture.Launch();

            // Both reload buttons fetch afresh. Eight distinct recommended entries show the old
            // ones were replaced, and nine latest items match the PerPage of nine in the latest
            // list's query.
            Device.Click("RoundButtonReload");
            Device.Click("RoundButtonNewReload");

            string[] recommended = PhoneFixture.Entries("ListBoxRecommendedItems");
            Assert.Equal(8, recommended.Length);
            Assert.Equal(8, recommended.Distinct().Count());
            Assert.Equal(9, App.ListViewModel.ItemsList.Count);
        }

        [Fact]
        public void Buttons_and_taps_open_the_next_pages_handing_the_entry_over()
        {
            PhoneFixture.Launch();

            // Each button's address carries the page number and page size: six a page for
            // recommended items, nine for the latest ones.
            Device.Click("RoundButtonMore");
            Assert.Equal("/Pages/RecommendedListPage.xaml?IsRecommended=1&NowPage=0&PerPage=6", Device.Frame.CurrentSource.OriginalString);
            Device.Back();
            Device.Click("RoundButtonNewMore");
            Assert.Equal("/Pages/ListPage.xaml?CategoryID=0&NowPage=0&PerPage=9", Device.Frame.CurrentSource.OriginalString);
            Device.Back();
            Device.Click("RoundButtonSearch");
            Assert.IsType<Pages.SearchPage>(Device.Page);
            Device.Back();

            // Entries hand over their own IDs, not their indexes: category 0 opens CategoryID=1,
            // topic 1 opens TopicID=2 and new item 0 opens ID=24. The tapped model becomes the
            // frame's DataContext for the next page.
            Device.Tap("ListBoxCategories", 0);
            Assert.Equal("/Pages/ListPage.xaml?CategoryID=1&NowPage=0&PerPage=9", Device.Frame.CurrentSource.OriginalString);
            Assert.Equal("风景", ((CateContentModel)Device.Frame.DataContext).TitleCN);
            Device.Back();
            Device.Tap("ListBoxTopics", 1);
            Assert.Equal("/Pages/TopicListPage.xaml?TopicID=2&NowPage=0&PerPage=9", Device.Frame.CurrentSource.OriginalString);
            Device.Back();
            Device.Tap("ListBoxNewItems", 0);
            Assert.Equal("/Pages/DetailsPage.xaml?ID=24", Device.Frame.CurrentSource.OriginalString);
            Assert.Equal("海滩星空", ((ItemModel)Device.Frame.DataContext).Title);
        }

        [Fact]
        public void Offline_the_page_and_its_buttons_show_the_message_and_load_nothing()
        {
            PhoneFixture.Launch(connected: false);
            Assert.Equal(new[] { Offline }, Device.Messages);
            Assert.Null(Device.Find<ListBox>("ListBoxCategories").ItemsSource);

            foreach (string button in new[] { "RoundButtonSearch", "RoundButtonReload", "RoundButtonMore", "RoundButtonNewReload", "RoundButtonNewMore" })
            {
                // Cleared before each click, so each assert sees only that click's own message.
                Device.Messages.Clear();
                Device.Click(button);
                Assert.Equal(new[] { Offline }, Device.Messages);
                Assert.IsType<MainPage>(Device.Page);
            }
            Assert.Null(Device.Find<ListBox>("ListBoxRecommendedItems").ItemsSource);
        }

        [Fact]
        public void Item_entries_load_in_turn_and_fade_in_with_their_thumbnails()
        {
            PhoneFixture.Launch();
            Device.Wait(2);

            ListBox list = Device.Find<ListBox>("ListBoxRecommendedItems");
            for (int i = 0; i < 8; i++)
            {
                // The index path walks the visual tree from the list box down to entry i. Full
                // opacity shows the fade-in has ended, and a width of 24 shows the thumbnail is in
                // place.
                ListBoxItem item = (ListBoxItem)Child(list, 0, 0, i, 0, 0);
                Assert.Equal(1.0, item.Opacity);
                Assert.Equal(24, ((BitmapSource)((Image)item.FindName("image1")).Source).PixelWidth);
            }
        }

        [Fact]
        public void LoadService_runs_its_queue_in_order_to_its_end()
        {
            PhoneFixture.Launch();
            Grid root = Device.Find<Grid>("LayoutRoot");
            // Each pushed action gets a handler to hook onto an element's Loaded event. The
            // service starts the next action only once that fires, and raises LoadedComplete when
            // the queue is empty.
            LoadService service = new LoadService();
            string order = "";
            bool complete = false;
            service.LoadedComplete += (s, e) => complete = true;

            for (int i = 0; i < 3; i++)
            {
                // A copy per pass: otherwise the lambdas would all share the loop variable and
                // append 3 three times, giving "333" instead of "012".
                int n = i;
                service.PushLoadAction(loaded =>
                {
                    order += n;
                    TextBlock text = new TextBlock();
                    text.Loaded += loaded;
                    root.Children.Add(text);
                });
            }
            Device.Settle();

            Assert.Equal("012", order);
            Assert.True(complete);

            // A push while an action is still loading waits for it, and the queue ends after both.
            TextBlock held = new TextBlock();
            complete = false;
            // The held block is in no tree, so its Loaded does not fire; action 4 stays queued and
            // the queue is not complete until held is added.
            service.PushLoadAction(loaded => { order += 3; held.Loaded += loaded; });
            Device.Settle();
            service.PushLoadAction(loaded => { order += 4; TextBlock text = new TextBlock(); text.Loaded += loaded; root.Children.Add(text); });
            Device.Settle();
            Assert.Equal("0123", order);
            Assert.False(complete);
            root.Children.Add(held);
            Device.Settle();
            Assert.Equal("01234", order);
            Assert.True(complete);
        }

        [Fact]
        public void Thumbnails_are_cached_and_shown_again_from_the_cache()
        {
            PhoneFixture.Launch();
            Device.Wait(2);
            // The cache file name is "Images/" plus the whole address, with its colon and slashes
            // escaped as %3A and %2F.
            IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication();
            Assert.True(store.FileExists("Images/http%3A%2F%2Fwww.catalog.example%2FImages%2Fred_icon.png"));

            // The catalogue has no such image: only the cache can show it.
            Uri uri = new Uri("http://www.catalog.example/Images/cached-only.png");
            string cached = "Images/http%3A%2F%2Fwww.catalog.example%2FImages%2Fcached-only.png";
            using (IsolatedStorageFileStream file = store.OpenFile(cached, FileMode.Create))
                file.Write(File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "Images", "red_s.png")));
            Image image = new Image(), elsewhere = new Image();
            LowProfileImageLoader.SetUriSource(image, uri);
            // Another address, with its slash and underscore swapped, is not the cached one.
            LowProfileImageLoader.SetUriSource(elsewhere, new Uri("http://www.catalog.example/Images_red/icon.png"));
            Device.Wait(1);
            // The loader holds the cache file open no more.
            using (store.OpenFile(cached, FileMode.Open, FileAccess.ReadWrite, FileShare.None)) { }
            store.DeleteFile(cached);

            Assert.Equal(24, ((BitmapSource)image.Source).PixelWidth);
            Assert.Null(elsewhere.Source);
        }

        [Fact]
        public void The_image_loader_skips_a_changed_source_and_swallows_what_is_no_image()
        {
            PhoneFixture.Launch();
            Image changed = new Image(), notAnImage = new Image();

            // The second source is set before the first has loaded; the Image ends with the later
            // picture, 40 pixels high.
            LowProfileImageLoader.SetUriSource(changed, new Uri("http://www.catalog.example/Images/blue_icon.png"));
            LowProfileImageLoader.SetUriSource(changed, new Uri("http://www.catalog.example/Images/grey_s.png"));
            // The address serves no picture: the source stays null, and Device.Ended staying false
            // shows the failure did not end the app.
            LowProfileImageLoader.SetUriSource(notAnImage, new Uri("http://www.catalog.example/Api/Topics.php"));
            Device.Wait(2);

            Assert.Equal(40, ((BitmapSource)changed.Source).PixelHeight);
            Assert.Null(notAnImage.Source);
            Assert.False(Device.Ended);
        }

        [Fact]
        public void MainViewModel_splits_one_feed_into_recommended_and_latest_items()
        {
            PhoneFixture.Launch();
            MainViewModel model = new MainViewModel();

            // One feed yields both lists. Recommended takes every third item from 22 down to 1,
            // eight in all, and latest takes the nine highest IDs, 24 down to 16.
            model.LoadItemsXmlData("http://www.wallpaper-site.example/Xml/Items.xml");
            Device.Settle();

            Assert.Equal(new[] { 22, 19, 16, 13, 10, 7, 4, 1 }, model.RecommendedItemsList.Select(i => i.ID));
            Assert.Equal(Enumerable.Range(16, 9).Reverse(), model.LatestItemsList.Select(i => i.ID));
        }

        [Fact]
        public void A_failed_download_leaves_each_list_empty_and_the_app_running()
        {
            PhoneFixture.Launch();
            // Each loader gets an address the catalogue does not serve; none may crash the app,
            // set its loaded flag or add a detail item.
            const string missing = "http://www.catalog.example/Api/Missing.php";
            ViewModels.CateContentViewModel categories = new ViewModels.CateContentViewModel();
            ViewModels.TopicsViewModel topics = new ViewModels.TopicsViewModel();
            ViewModels.RecommendedViewModel recommended = new ViewModels.RecommendedViewModel();
            ViewModels.ItemViewModel details = new ViewModels.ItemViewModel();
            MainViewModel main = new MainViewModel();

            categories.LoadCateContentXmlData(missing);
            topics.LoadTopicXmlData(missing);
            recommended.LoadItemsListData(missing);
            details.LoadDetailItemData(missing);
            main.LoadItemsXmlData(missing);
            Device.Settle();

            Assert.Null(Device.Crash);
            Assert.False(categories.IsDataLoaded || topics.IsDataLoaded || recommended.IsDataLoaded || main.IsDataLoadedR);
            Assert.Empty(details.DetailItem);
        }

        /// <summary>The visual child at the path of child indexes.</summary>
        static DependencyObject Child(DependencyObject element, params int[] path)
        {
            // Each index picks a child of the element reached so far, so the path reads from the
            // outer element inward.
            foreach (int index in path) element = System.Windows.Media.VisualTreeHelper.GetChild(element, index);
            return element;
        }
    }
}
