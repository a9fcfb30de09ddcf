/*
 * Sorts the test collections so the quit test runs last. The quit test then checks that the quit
 * button ends the phone, raising the service's Closing before the application's Exit.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Microsoft.Phone.Shell;
using Phone;
using Xunit;
using Xunit.Abstractions;

[assembly: TestCollectionOrderer("ZenriVik.Tests.QuitLast", "ZenriVik.Tests")]

namespace ZenriVik.Tests
{
    /// <summary>Closing the app ends the image loader's worker for the process, so these run last.</summary>
    public class QuitLast : ITestCollectionOrderer
    {
        public IEnumerable<ITestCollection> OrderTestCollections(IEnumerable<ITestCollection> testCollections)
        {
            // OrderBy on a bool puts false before true and keeps equal keys in order, so only
            // QuitTests moves to the end.
            return testCollections.OrderBy(c => c.DisplayName.EndsWith(nameof(QuitTests)));
        }
    }

    public class QuitTests
    {
        [Fact]
        public void Quit_closes_the_app_through_Game_Exit()
        {
            PhoneFixture.Launch();
            string order = "";
            PhoneApplicationService.Current.Closing += (s, e) => order += "Closing ";
            Application.Current.Exit += (s, e) => order += "Exit";

            Device.Click("RoundButtonQuit");

            Assert.True(Device.Ended);
            Assert.Equal("Closing Exit", order);
        }
    }
}
