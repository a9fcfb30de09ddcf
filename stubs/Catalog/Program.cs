// Stand-in of the catalogue web server as a program: listens on a free port of 127.0.0.1, prints the
// port, and serves until it is ended.
using System;
using System.Threading;

class Program
{
    static void Main()
    {
        int port = Catalog.CatalogServer.Start(0);
        Console.WriteLine(port);
        Thread.Sleep(Timeout.Infinite);
    }
}
