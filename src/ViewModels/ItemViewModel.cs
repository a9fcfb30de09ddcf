/*
 * Downloads an XML document for one item and replaces DetailItem's contents with every Item
 * element, newest Time text first. The parsed document is also kept in a static property that all
 * instances share, so the latest completed load from any instance overwrites it. Unlike
 * MainViewModel, it applies no nine-item limit and it reads both title elements.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Xml.Linq;
using System.Linq;
using System.Net;
using ZenriVik;
using ZenriVik.Models;

namespace ZenriVik.ViewModels
{
    /// <summary>
    /// 数据绑定对象.
    /// </summary>
    public class ItemViewModel : INotifyPropertyChanged
    {
        public ItemViewModel()
        {
            // DetailItem is created once here and each completed load replaces its contents, so
            // bindings that hold this collection see the items as they arrive.
            this.DetailItem = new ObservableCollection<ItemModel>();
        }

        /// <summary>
        /// Set on each successful parse, before any items are built, so it holds the document even
        /// if building an item later throws.
        /// </summary>
        public static XElement XElementData{ get; private set; }

        /// <summary>
        /// 详细内容.
        /// </summary>
        public ObservableCollection<ItemModel> DetailItem { get; private set; }
        public void LoadDetailItemData(string url)
        {
            WebClient webClient = new WebClient();
            webClient.OpenReadAsync(new Uri(url));
            // Each call uses its own WebClient, so two loads in flight both complete and the later
            // completion decides DetailItem's contents.
            webClient.OpenReadCompleted += this.webClient_OpenReadCompleted;
        }
        public void webClient_OpenReadCompleted(object sender, OpenReadCompletedEventArgs e)
        {
            // On error nothing changes: DetailItem keeps what it holds.
            if (e.Error != null)
            {
                return;
            }
            using (StreamReader reader = new StreamReader(e.Result))
            {
                String output = reader.ReadToEnd();
                XElementData = XElement.Parse(output);

                // Time is ordered as a string, so the order is chronological only for fixed-width
                // time text.
                var LatestItems = from z in XElementData.Descendants("Item") orderby z.Element("Time").Value descending select z;

                var n = LatestItems.Count();
                // Clearing before adding means DetailItem holds only this response. If a missing
                // element or non-numeric value throws partway through, the collection is left with
                // the items added up to that point.
                this.DetailItem.Clear();
                foreach (var x in LatestItems)
                {   
                    this.DetailItem.Add(new ItemModel()
                    {
                        ID = int.Parse(x.Element("ID").Value),
                        CotePixels = int.Parse(x.Element("CotePixels").Value),
                        CotePixelsTitle = x.Element("CotePixelsTitle").Value,
                        CoteContent = int.Parse(x.Element("CoteContent").Value),
                        CoteContentTitle = x.Element("CoteContentTitle").Value, 
                        Topic = int.Parse(x.Element("Topic").Value),
                        Title = x.Element("Title").Value,
                        ImageURL = x.Element("ImageURL").Value,
                        ImageThumbURL = x.Element("ImageThumbURL").Value,
                        Recommended = int.Parse(x.Element("Recommended").Value),
                        Sort = int.Parse(x.Element("Sort").Value),
                        Time = x.Element("Time").Value,
                    }
                    );
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(String propertyName)
        {
            // Taking a local copy means the handler checked for null is the one invoked.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (null != handler)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
