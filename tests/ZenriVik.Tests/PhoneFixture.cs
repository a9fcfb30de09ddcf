using System;
using System.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZenriVik.Tests
{
    /// <summary>Launches the app on the phone stand-in, its proxy pointed at the in-process catalogue.</summary>
    public static class PhoneFixture
    {
        static readonly int CatalogPort = StartCatalog();

        static int StartCatalog()
        {
            int port = Catalog.CatalogServer.Start(0);
            Environment.SetEnvironmentVariable("HTTP_PROXY", "http://127.0.0.1:" + port);
            return port;
        }

        public static void Launch(bool connected = true)
        {
            global::Phone.Device.Network(connected && CatalogPort > 0);
            global::Phone.Device.Launch(typeof(App).Assembly);
        }

        /// <summary>The lines of the screen that show list box NAME's entries.</summary>
        public static string[] Entries(string name)
        {
            string[] lines = global::Phone.Device.Screen().Split(Environment.NewLine);
            int start = Array.FindIndex(lines, l => l.StartsWith("listbox " + name + ":"));
            return lines.Skip(start + 1).TakeWhile(l => l.StartsWith("  [")).ToArray();
        }
    }
}
