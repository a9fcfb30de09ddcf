/*
 * Drives the search page: a keyword search and its busy overlay, the empty keyword, and results
 * appended as the list is flicked near its end. It also covers opening a result or the home page.
 * OverlayShown looks for the overlay in the screen text.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using Phone;
using Xunit;
using ZenriVik.Pages;

namespace ZenriVik.Tests
{
    public class SearchPageTests
    {
        static int[] Shown()
        {
            return ((SearchPage)Device.Page).ListViewModel.ItemsList.Select(i => i.ID).ToArray();
        }

        static bool OverlayShown()
        {
            return Device.Screen().Contains("overlay: shown");
        }

        [Fact]
        public void A_keyword_lists_the_items_titled_with_it_under_the_overlay_for_a_while()
        {
            PhoneFixture.Launch();
            Device.Click("RoundButtonSearch");
            Assert.False(OverlayShown());
            Assert.Null(Device.Find<ListBox>("ListBoxItems").ItemsSource);

            Device.Type("TextBoxKeyWord", "日落");
            Device.Click("RoundButtonSearch");

            // The keyword goes into the query as percent-encoded UTF-8; the three items titled
            // with it come by descending ID, and the overlay hides within three seconds.
            Assert.Equal("/Pages/SearchPage.xaml?Keyword=%E6%97%A5%E8%90%BD&NowPage=0&PerPage=6", Device.Frame.CurrentSource.OriginalString);
            Assert.Equal(new[] { 16, 6, 1 }, Shown());
            Assert.True(OverlayShown());
            Device.Wait(3);
            Assert.False(OverlayShown());
        }

        [Fact]
        public void Focus_empties_the_box_and_an_empty_keyword_is_sent_as_it_is()
        {
            PhoneFixture.Launch();
            Device.Click("RoundButtonSearch");
            // The first click opens the page and the second searches with the box empty, listing
            // the six highest IDs.
            Device.Click("RoundButtonSearch");
            Assert.Equal(new[] { 24, 23, 22, 21, 20, 19 }, Shown());

            Device.Type("TextBoxKeyWord", "日落");
            Device.Type("TextBoxKeyWord", "");
            Device.Click("RoundButtonSearch");

            Assert.Equal("/Pages/SearchPage.xaml?Keyword=&NowPage=0&PerPage=6", Device.Frame.CurrentSource.OriginalString);
            Assert.Equal(new[] { 24, 23, 22, 21, 20, 19 }, Shown());
        }

        [Fact]
        public void Each_flick_near_the_end_appends_the_page_after_those_shown()
        {
            PhoneFixture.Launch();
            Device.Frame.Navigate(new Uri("/Pages/SearchPage.xaml?Keyword=&NowPage=0&PerPage=6", UriKind.Relative));
            Device.Settle();

            Device.Scroll("ListBoxItems");
            Device.Scroll("ListBoxItems");
            // Each flick appends the next six after those shown: two flicks take the list from
            // 24–19 to 24–7. After a detail page and back, two more reach all 24.
            Assert.Equal(Enumerable.Range(7, 18).Reverse(), Shown());
            Device.Tap("ListBoxItems", 0);
            Device.Back();
            Device.Scroll("ListBoxItems");
            Device.Scroll("ListBoxItems");

            Assert.Equal(Enumerable.Range(1, 24).Reverse(), Shown());
            Assert.Equal(24, PhoneFixture.Entries("ListBoxItems").Length);
        }

        [Fact]
        public void A_result_opens_its_details_and_home_opens_the_home_page()
        {
            PhoneFixture.Launch();
            Device.Click("RoundButtonSearch");
            Device.Type("TextBoxKeyWord", "日落");
            Device.Click("RoundButtonSearch");

            Device.Tap("ListBoxItems", 1);
            // Index 1 of the results 16, 6, 1 is ID 6.
            Assert.Equal("/Pages/DetailsPage.xaml?ID=6", Device.Frame.CurrentSource.OriginalString);
            Device.Back();
            Device.Click("RoundButtonHome");
            Assert.IsType<MainPage>(Device.Page);
        }
    }
}
