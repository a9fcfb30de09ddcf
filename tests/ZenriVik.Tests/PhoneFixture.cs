using System;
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

        public static void Launch()
        {
            if (CatalogPort > 0) global::Phone.Device.Launch(typeof(App).Assembly);
        }
    }
}
