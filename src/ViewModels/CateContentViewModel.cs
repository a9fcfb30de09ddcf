/*
 * Downloads category XML from a URL, parses each Category element into a CateContentModel and
 * appends them to a bound collection in ascending ID order. LoadCateContentXmlData starts the
 * request and returns at once. The completion handler fills the list and only then sets
 * IsDataLoaded, so a failed or unparsable download leaves the flag false.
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
    public class CateContentViewModel : INotifyPropertyChanged
    {
        public CateContentViewModel()
        {
            CateContentList = new ObservableCollection<CateContentModel>();
        }

        /// <summary>
        /// The collection instance never changes after construction, so a binding to it sees each
        /// Add.
        /// </summary>
        public ObservableCollection<CateContentModel> CateContentList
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
        /// Each call appends to the existing list without clearing it, so loading twice repeats the
        /// items.
        /// </summary>
        public void LoadCateContentXmlData(string url)
        {
            WebClient wc = new WebClient();
            wc.OpenReadAsync(new Uri(url));

            wc.OpenReadCompleted += new OpenReadCompletedEventHandler(webClient_OpenReadCompleted);
        }

        /// <summary>
        /// A failed download changes nothing. A missing child element or a non-numeric ID or Sort
        /// throws, and nothing here catches it.
        /// </summary>
        public void webClient_OpenReadCompleted(object sender, OpenReadCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                return;
            }
            // Disposing the reader also closes the response stream.
            using (var sr = new StreamReader(e.Result))
            {
                XElement main = XElement.Parse(sr.ReadToEnd());

                // Ordered by the number in ID.
                var CateContentSubjects =
                from CateContentItem in main.Descendants("Category")
                orderby int.Parse(CateContentItem.Element("ID").Value) ascending
                select CateContentItem;

                foreach (var CateContentItem in CateContentSubjects)
                {
                    CateContentList.Add(new CateContentModel
                    {
                        ID = int.Parse(CateContentItem.Element("ID").Value),
                        TitleCN = CateContentItem.Element("TitleCN").Value,
                        TitleEN = CateContentItem.Element("TitleEN").Value,
                        ImageURL = CateContentItem.Element("ImageURL").Value,
                        Sort = int.Parse(CateContentItem.Element("Sort").Value)
                    });
                }
                // Stays false if parsing throws partway, though the earlier items remain in the
                // list.
                this.IsDataLoaded = true;
            }
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(string propertyName)
        {
            // Copying the delegate first means the null check and the call use the same value.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (null != handler)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
}
