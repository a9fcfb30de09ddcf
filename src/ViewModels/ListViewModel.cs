/*
 * Downloads an XML item list from a URL and fills an observable collection of ItemModel objects
 * for binding. LoadItemsListData starts the asynchronous WebClient read. The completion handler
 * parses every Item element, ordered by Time descending, appends them to ItemsList, and then sets
 * ListCount and IsDataLoaded.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Xml.Linq;
using System.IO;
using System.ComponentModel;
using ZenriVik.Models;


namespace ZenriVik.ViewModels
{
   public class ListViewModel : INotifyPropertyChanged 
    {
        #region Constructor
        public ListViewModel()
        {
            ItemsList = new ObservableCollection<ItemModel>();
        }
        #endregion
        #region Properties
        public ObservableCollection<ItemModel> ItemsList { get; private set; }

        /// <summary>
        /// Set only after a successful parse; stays false when the download fails.
        /// </summary>
        public bool IsDataLoaded { get; private set; }

        public int ListCount { get; private set; }
        #endregion

        #region Public Methods
        public void LoadItemsListData(string url)
        {

            WebClient webClient = new WebClient();
            webClient.OpenReadAsync(new Uri(url));
            webClient.OpenReadCompleted += new OpenReadCompletedEventHandler(webClient_OpenReadCompleted);
        }


        /// <summary>
        /// On error the handler returns and leaves the list untouched. Items are appended and never
        /// cleared, so ListCount also counts items added by earlier loads.
        /// </summary>
        public void webClient_OpenReadCompleted(object sender, OpenReadCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                return;
            }
            using (StreamReader streamReader = new StreamReader(e.Result))
            {
                XElement rss = XElement.Parse(streamReader.ReadToEnd());
                // Time is ordered as text, not parsed as a date, so the order is chronological
                // only when the Time strings sort that way, e.g. zero-padded year-first values.
                var items = from Item in rss.Descendants("Item")
                            orderby Item.Element("Time").Value descending
                            select Item;
                //解析XML <Item>
                foreach (var Item in items)
                {
                    // Each listed element must exist and each numeric one must parse; otherwise an
                    // exception stops the load with IsDataLoaded still false, and the items added
                    // so far stay in the list.
                    ItemsList.Add(new ItemModel
                    {
                        ID = int.Parse(Item.Element("ID").Value),
                        CotePixels = int.Parse(Item.Element("CotePixels").Value),
                        CoteContent = int.Parse(Item.Element("CoteContent").Value),
                        Topic = int.Parse(Item.Element("Topic").Value),
                        Title = Item.Element("Title").Value,
                        ImageURL = Item.Element("ImageURL").Value,
                        ImageThumbURL = Item.Element("ImageThumbURL").Value,
                        Recommended = int.Parse(Item.Element("Recommended").Value),
                        Sort = int.Parse(Item.Element("Sort").Value),
                        Time = Item.Element("Time").Value
                    });
                }
                ListCount = ItemsList.Count; 
                this.IsDataLoaded = true;

            }
        }
        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(string propertyName)
        {
            if (null != PropertyChanged)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }

}
