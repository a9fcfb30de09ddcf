// Stand-in of the catalogue web server as a program: listens on 127.0.0.1 (the port given, else a free
// one), prints the port, and serves until it is ended.
using System;
using System.Threading;

class Program
{
    static void Main(string[] args)
    {
        int port = Catalog.CatalogServer.Start(args.Length > 0 ? int.Parse(args[0]) : 0);
        Console.WriteLine(port);
        Thread.Sleep(Timeout.Infinite);
    }
}
