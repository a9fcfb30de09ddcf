/*
 * Checks the paged item lists, which move with the app bar's next and previous buttons. A category
 * and the latest items show nine a page, a topic nine a page, and recommended items six a page
 * beside an ad. It also checks the message shown when a page's query lacks its paging numbers.
 * Shown reads the IDs a page's list model holds.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using Com.MSN.Ads.WindowsPhone7.SDK.View;
using Phone;
using Xunit;

namespace ZenriVik.Tests
{
    public class ListPagesTests
    {
        static int[] Shown(ViewModels.ListViewModel model)
        {
            return model.ItemsList.Select(i => i.ID).ToArray();
        }

        [Fact]
        public void Category_and_latest_items_page_by_nine_and_go_home()
        {
            PhoneFixture.Launch();

            Device.Tap("ListBoxCategories", 0);
            // Category 1 holds IDs 11 down to 1: the first page shows nine, 11 to 3, and the next
            // page the remaining two.
            Assert.Equal(new[] { 11, 10, 9, 8, 7, 6, 5, 4, 3 }, Shown(((ListPage)Device.Page).ListViewModel));
            Assert.Equal("  [0] image: http://www.imagesite.example/Images/green_s.png | text: 山谷薄雾", PhoneFixture.Entries("ListBoxItems")[0]);
            Device.AppBar("下一页");
            Assert.Equal(new[] { 2, 1 }, Shown(((ListPage)Device.Page).ListViewModel));
            Device.AppBar("上一页");
            Assert.Equal(9, PhoneFixture.Entries("ListBoxItems").Length);
            Device.AppBar("首页");
            Assert.IsType<MainPage>(Device.Page);

            Device.Click("RoundButtonNewMore");
            Assert.Equal("最新", Device.Find<TextBlock>("PageTitle").Text);
            // Latest items run 24 to 16 on the first page and 15 to 7 on the second.
            Assert.Equal(Enumerable.Range(16, 9).Reverse(), Shown(((ListPage)Device.Page).ListViewModel));
            Device.AppBar("下一页");
            Assert.Equal(Enumerable.Range(7, 9).Reverse(), Shown(((ListPage)Device.Page).ListViewModel));
        }

        [Fact]
        public void A_topic_lists_its_items_nine_a_page()
        {
            PhoneFixture.Launch();

            Device.Tap("ListBoxTopics", 0);
            // The topic's eleven items leave two, 4 and 1, for the second page; this page's app
            // bar buttons read next and prev.
            Assert.Equal(new[] { 24, 23, 22, 21, 19, 16, 13, 10, 7 }, Shown(((TopicListPage)Device.Page).ListViewModel));
            Device.AppBar("next");
            Assert.Equal(new[] { 4, 1 }, Shown(((TopicListPage)Device.Page).ListViewModel));
            Device.AppBar("prev");
            Assert.Equal(9, PhoneFixture.Entries("ListBoxItems").Length);
            Device.Tap("ListBoxItems", 1);
            Assert.Equal("/Pages/DetailsPage.xaml?ID=23", Device.Frame.CurrentSource.OriginalString);
        }

        [Fact]
        public void Recommended_items_list_six_a_page_beside_the_failed_ad()
        {
            PhoneFixture.Launch();

            Device.Click("RoundButtonMore");
            RecommendedListPage page = (RecommendedListPage)Device.Page;
            Assert.Equal(new[] { 22, 19, 16, 13, 10, 7 }, Shown(page.ListViewModel));
            // Exactly one ad control, placed in row 1 of the root grid.
            AdControl ad = Device.Find<Grid>("LayoutRoot").Children.OfType<AdControl>().Single();
            Assert.Equal(1, Grid.GetRow(ad));
            Device.AppBar("下一页");
            Assert.Equal(new[] { 4, 1 }, Shown(((RecommendedListPage)Device.Page).ListViewModel));
        }

        [Theory]
        [InlineData("/Pages/TopicListPage.xaml?TopicID=1")]
        [InlineData("/Pages/RecommendedListPage.xaml")]
        public void A_query_without_its_numbers_shows_the_message_and_leaves_the_list_unbound(string uri)
        {
            PhoneFixture.Launch();
            Device.Messages.Clear();

            // The address lacks NowPage and PerPage; the page shows one message with the prefix
            // MessagePub adds and binds no list.
            Device.Frame.Navigate(new Uri(uri, UriKind.Relative));
            Device.Settle();

            Assert.Single(Device.Messages);
            Assert.StartsWith("提示：", Device.Messages[0]);
            Assert.Null(Device.Find<ListBox>("ListBoxItems").ItemsSource);
        }
    }
}
