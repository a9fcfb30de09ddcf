/*
 * Launches the phone app through the test fixture, then checks that the root frame shows the main
 * page and holds the expected named controls.
 */
using System.Windows;
using System.Windows.Controls;
using Coding4Fun.Phone.Controls;
using Phone;
using Xunit;

namespace ZenriVik.Tests
{
    public class StartTests
    {
        [Fact]
        public void Launch_shows_the_home_page_in_the_root_frame()
        {
            PhoneFixture.Launch();

            App app = (App)Application.Current;
            Assert.IsType<MainPage>(app.RootFrame.Content);
            // Same compares references, so this fails unless the root visual is that exact frame
            // object.
            Assert.Same(app.RootFrame, app.RootVisual);
            // Each name must be found as the given control type; a null lookup fails the test.
            foreach (string name in new[] { "RoundButtonSearch", "RoundButtonReload", "RoundButtonMore", "RoundButtonNewReload", "RoundButtonNewMore", "RoundButtonQuit" })
                Assert.NotNull(Device.Find<RoundButton>(name));
            foreach (string name in new[] { "ListBoxCategories", "ListBoxRecommendedItems", "ListBoxNewItems", "ListBoxTopics" })
                Assert.NotNull(Device.Find<ListBox>(name));
        }
    }
}
