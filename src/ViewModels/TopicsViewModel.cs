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
    /// <summary>
    /// Loads Topic elements from an XML URL into TopicsList and records how many there are.
    /// </summary>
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
        /// The handler is attached after OpenReadAsync starts, which relies on completion being
        /// raised asynchronously.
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
                XElement main = XElement.Parse(sr.ReadToEnd());

                // Ordered by the number in ID.
                var Topicubjects =
                from CateContentItem in main.Descendants("Topic")
                orderby int.Parse(CateContentItem.Element("ID").Value) ascending
                select CateContentItem;

                foreach (var Topicitem in Topicubjects)
                {
                    TopicsList.Add(new TopicModel
                    {
                        ID = int.Parse(Topicitem.Element("ID").Value),
                        TitleCN = Topicitem.Element("TitleCN").Value,
                        TitleEN = Topicitem.Element("TitleEN").Value,
                        ImageURL = Topicitem.Element("ImageURL").Value,
                        Description = Topicitem.Element("Description").Value,
                        Sort = int.Parse(Topicitem.Element("Sort").Value)
                    });
                }
                // ListCount is a snapshot taken at load time. It is never raised through
                // PropertyChanged and does not follow later changes to TopicsList.
                this.ListCount = TopicsList.Count;
                this.IsDataLoaded = true;
            }
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (null != handler)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
}
