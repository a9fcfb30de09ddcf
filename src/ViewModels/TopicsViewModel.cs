/*
 * Downloads topic XML from a URL, parses each Topic element into a TopicModel and appends them to
 * a bound collection in ascending ID order. LoadTopicXmlData only starts the request. When the
 * response arrives, the handler fills the list, records its size in ListCount and then sets
 * IsDataLoaded, which TopicListPage checks to avoid a second download.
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
    public class TopicsViewModel : INotifyPropertyChanged
    {
        public TopicsViewModel()
        {
            TopicsList = new ObservableCollection<TopicModel>();
        }

        public ObservableCollection<TopicModel> TopicsList
        {
            get;
            private set;
        }

        /// <summary>
        /// A count taken at the end of each successful load. It raises no change notification and
        /// changes only when another load completes.
        /// </summary>
        public int ListCount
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
        /// Results are appended to whatever the list already holds, and nothing here clears it.
        /// </summary>
        public void LoadTopicXmlData(string url)
        {
            WebClient wc = new WebClient();
            wc.OpenReadAsync(new Uri(url));

            wc.OpenReadCompleted += new OpenReadCompletedEventHandler(webClient_OpenReadCompleted);
        }

        /// <summary>
        /// A failed download changes nothing. A missing element or non-integer ID or Sort throws.
        /// </summary>
        public void webClient_OpenReadCompleted(object sender, OpenReadCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                return;
            }
            using (var sr = new StreamReader(e.Result))
            {
                // Malformed XML throws here, before any topic is added.
                XElement main = XElement.Parse(sr.ReadToEnd());

                // Ordered by the number in ID.
                var TopicSubjects =
                from TopicItem in main.Descendants("Topic")
                orderby int.Parse(TopicItem.Element("ID").Value) ascending
                select TopicItem;

                foreach (var TopicItem in TopicSubjects)
                {
                    TopicsList.Add(new TopicModel
                    {
                        ID = int.Parse(TopicItem.Element("ID").Value),
                        TitleCN = TopicItem.Element("TitleCN").Value,
                        TitleEN = TopicItem.Element("TitleEN").Value,
                        ImageURL = TopicItem.Element("ImageURL").Value,
                        Description = TopicItem.Element("Description").Value,
                        Sort = int.Parse(TopicItem.Element("Sort").Value)
                    });
                }
                // The count includes any topics already in the list, so 3 old plus 4 new gives 7.
                this.ListCount = TopicsList.Count;
                this.IsDataLoaded = true;
            }
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(string propertyName)
        {
            // A local copy lets the null check and the call use the same delegate.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (null != handler)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
}
