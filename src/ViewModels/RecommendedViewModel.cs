/*
 * Downloads item XML from a URL, turns each Item element into an ItemModel and appends them to a
 * bound collection, latest Time text first. LoadItemsListData starts the request and returns
 * immediately. When the response arrives, the completion handler parses it and sets IsDataLoaded
 * after the last item is added.
 */
using System;
using System.Net;
using System.Collections.ObjectModel;
using System.Xml.Linq;
using System.IO;
using System.Linq;
using System.ComponentModel;
using ZenriVik.Models;

namespace ZenriVik.ViewModels
{
    public class RecommendedViewModel : INotifyPropertyChanged
    {
        public RecommendedViewModel()
        {
            RecommendedItemsList = new ObservableCollection<ItemModel>();
        }

        /// <summary>
        /// The same collection instance is kept for the object's life, so bound lists see each
        /// addition.
        /// </summary>
        public ObservableCollection<ItemModel> RecommendedItemsList
        {
            get;
            private set;
        }

        public bool IsDataLoaded
        {
            get;
            private set;
        }

        /// <summary>
        /// Each call adds to the existing list without clearing it, so a second load repeats the
        /// items.
        /// </summary>
        public void LoadItemsListData(string url)
        {
            WebClient wc = new WebClient();
            wc.OpenReadAsync(new Uri(url));

            wc.OpenReadCompleted += new OpenReadCompletedEventHandler(webClient_OpenReadCompleted);
        }

        /// <summary>
        /// A failed request changes nothing. Every integer field must be present and parse, or the
        /// whole load stops with earlier items already added.
        /// </summary>
        public void webClient_OpenReadCompleted(object sender, OpenReadCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                return;
            }
            using (var sr = new StreamReader(e.Result))
            {
                XElement main = XElement.Parse(sr.ReadToEnd());

                // Newest first, by the Time element's text.
                var ItemSubjects =
                from Item in main.Descendants("Item")
                orderby Item.Element("Time").Value descending
                select Item;

                // Times compare as text, not as values, so "9:00" comes before "10:00" here
                // because '9' sorts after '1'.
                foreach (var Item in ItemSubjects)
                {
                    // Time stays a string and is copied as it appears in the XML.
                    RecommendedItemsList.Add(new ItemModel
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
                // Not reached if any item fails to parse, so the flag stays false in that case.
                this.IsDataLoaded = true;
            }
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(string propertyName)
        {
            // Reading the event once into a local makes the check and the call see the same
            // delegate.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (null != handler)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
}
