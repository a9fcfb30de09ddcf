// Stand-in of the catalogue web server: an HTTP server on 127.0.0.1 that answers the app's API paths
// from catalog.xml, whatever host a request names (the app reaches it as its HTTP proxy). Every answer
// is computed from the data per request: filter, order, page, look-up.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace Catalog
{
    public static class CatalogServer
    {
        static readonly string Folder = AppContext.BaseDirectory;

        /// <summary>Starts listening on the loopback port (0: a free one) and returns the port.</summary>
        public static int Start(int port)
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Thread accept = new Thread(() =>
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    ThreadPool.QueueUserWorkItem(_ => Serve(client));
                }
            });
            accept.IsBackground = true;
            accept.Start();
            return ((IPEndPoint)listener.LocalEndpoint).Port;
        }

        static void Serve(TcpClient client)
        {
            using (client)
            using (NetworkStream stream = client.GetStream())
            {
                StreamReader reader = new StreamReader(stream, Encoding.ASCII);
                string[] request = (reader.ReadLine() ?? "").Split(' ');
                string host = "localhost", line;
                while (!string.IsNullOrEmpty(line = reader.ReadLine()))
                    if (line.StartsWith("Host:", StringComparison.OrdinalIgnoreCase)) host = line.Substring(5).Trim();
                if (request.Length < 3) return;
                Uri uri = request[1].StartsWith("http", StringComparison.Ordinal) ? new Uri(request[1]) : new Uri("http://" + host + request[1]);
                int status = 200;
                string type = "text/xml; charset=utf-8";
                byte[] body;
                try
                {
                    body = Answer(uri, ref type);
                    if (body == null) { status = 404; body = Encoding.UTF8.GetBytes("Not found"); }
                }
                catch (FormatException ex)
                {
                    status = 400;
                    body = Encoding.UTF8.GetBytes(ex.Message);
                }
                string head = "HTTP/1.1 " + status + (status == 200 ? " OK" : status == 404 ? " Not Found" : " Bad Request") + "\r\n" +
                              "Content-Type: " + type + "\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n";
                byte[] headBytes = Encoding.ASCII.GetBytes(head);
                stream.Write(headBytes, 0, headBytes.Length);
                stream.Write(body, 0, body.Length);
            }
        }

        /// <summary>The answer to a request, or null where the path is unknown.</summary>
        static byte[] Answer(Uri uri, ref string type)
        {
            string path = Uri.UnescapeDataString(uri.AbsolutePath);
            if (path.StartsWith("/Images/", StringComparison.Ordinal))
            {
                string file = Path.Combine(Folder, "Images", Path.GetFileName(path));
                type = "image/png";
                return File.Exists(file) ? File.ReadAllBytes(file) : null;
            }
            Dictionary<string, string> query = uri.Query.TrimStart('?').Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(p => p.Split(new[] { '=' }, 2))
                .ToDictionary(p => Uri.UnescapeDataString(p[0]), p => p.Length > 1 ? Uri.UnescapeDataString(p[1]) : "");
            XElement data = XElement.Load(Path.Combine(Folder, "catalog.xml"));
            IEnumerable<XElement> items = data.Element("Items").Elements("Item")
                .OrderByDescending(i => DateTime.ParseExact((string)i.Element("Time"), "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture));
            XElement answer;
            switch (path)
            {
                case "/Api/CategoriesContent.php":
                    answer = new XElement("Categories", data.Element("Categories").Elements("Category").OrderBy(c => (int)c.Element("Sort")));
                    break;
                case "/Api/Topics.php":
                    IEnumerable<XElement> topics = data.Element("Topics").Elements("Topic").OrderBy(t => (int)t.Element("Sort"));
                    if (query.ContainsKey("TopicID"))
                    {
                        int topic = Number(query, "TopicID", null);
                        topics = topics.Where(t => (int)t.Element("ID") == topic);
                    }
                    answer = new XElement("Topics", topics);
                    break;
                case "/Api/Items.php":
                    int category = Number(query, "CategoryID", 0);
                    answer = Page(items.Where(i => category == 0 || (int)i.Element("CoteContent") == category), query);
                    break;
                case "/Api/RecommendedItems.php":
                    int recommended = Number(query, "IsRecommended", 1);
                    answer = Page(items.Where(i => (int)i.Element("Recommended") == recommended), query);
                    break;
                case "/Api/TopicItems.php":
                    int topicId = Number(query, "TopicID", null);
                    answer = Page(items.Where(i => (int)i.Element("Topic") == topicId), query);
                    break;
                case "/Api/SearchItems.php":
                    string keyword = query.ContainsKey("Keyword") ? query["Keyword"] : "";
                    answer = Page(items.Where(i => ((string)i.Element("Title")).IndexOf(keyword, StringComparison.OrdinalIgnoreCase) >= 0), query);
                    break;
                case "/Api/Item.php":
                    int id = Number(query, "ID", null);
                    answer = new XElement("Items", items.Where(i => (int)i.Element("ID") == id).Select(i => Detailed(i, data)));
                    break;
                case "/Xml/Items.xml":
                    answer = new XElement("Items", items);
                    break;
                default:
                    return null;
            }
            foreach (XElement url in answer.Descendants().Where(e => e.Name == "ImageURL" || e.Name == "ImageThumbURL").ToList())
                url.Value = "http://" + uri.Authority + url.Value;
            return Encoding.UTF8.GetBytes(new XDocument(new XDeclaration("1.0", "utf-8", null), answer).Declaration + answer.ToString());
        }

        static XElement Page(IEnumerable<XElement> items, Dictionary<string, string> query)
        {
            int nowPage = Number(query, "NowPage", 0);
            int perPage = Number(query, "PerPage", 9);
            return new XElement("Items", items.Skip(nowPage * perPage).Take(perPage));
        }

        /// <summary>The item with its pixel size's and category's titles.</summary>
        static XElement Detailed(XElement item, XElement data)
        {
            XElement copy = new XElement(item);
            XElement pixels = data.Element("PixelSizes").Elements("PixelSize").FirstOrDefault(p => (string)p.Element("ID") == (string)item.Element("CotePixels"));
            XElement category = data.Element("Categories").Elements("Category").FirstOrDefault(c => (string)c.Element("ID") == (string)item.Element("CoteContent"));
            copy.Element("CotePixels").AddAfterSelf(new XElement("CotePixelsTitle", pixels == null ? "" : (string)pixels.Element("Title")));
            copy.Element("CoteContent").AddAfterSelf(new XElement("CoteContentTitle", category == null ? "" : (string)category.Element("TitleCN")));
            return copy;
        }

        /// <summary>A query number, its default where absent; one that doesn't parse, or a required one absent, is a bad request.</summary>
        static int Number(Dictionary<string, string> query, string name, int? absent)
        {
            string text;
            if (!query.TryGetValue(name, out text))
            {
                if (absent == null) throw new FormatException(name + " is required");
                return absent.Value;
            }
            return int.Parse(text, CultureInfo.InvariantCulture);
        }
    }
}
