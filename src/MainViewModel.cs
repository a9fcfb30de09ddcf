/*
 * Downloads an XML document asynchronously and fills two bound lists from its Item elements. One
 * list takes up to nine items whose Recommended text is exactly "1"; the other takes the first
 * nine of all items. Both are ordered by the Time text, descending. LoadItemsXmlData starts the
 * request, and the completion handler parses the text, appends the items and sets the matching
 * loaded flag. The lists are never cleared, so each successful load appends up to nine more
 * entries to each.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Xml.Linq;
using System.Linq;
using System.Net;
using ZenriVik.Models;

namespace ZenriVik
{
    /// <summary>
    /// 数据绑定类
    /// </summary>
    public class MainViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// 构造
        /// </summary>
        public MainViewModel()
        {
            //构造的时候创建了集合对象。
            this.RecommendedItemsList = new ObservableCollection<ItemModel>();
            // Both collections are created once and only appended to, so views bound to these
            // instances see every item as it is added.
            this.LatestItemsList = new ObservableCollection<ItemModel>();
        }

        /// <summary>
        /// RecommendedItemsList 推荐集合.
        /// </summary>
        public ObservableCollection<ItemModel> RecommendedItemsList{ get; private set; }

        /// <summary>
        /// LatestItemsList 最新内容集合.
        /// </summary>
        public ObservableCollection<ItemModel> LatestItemsList { get; private set; }

        /// <summary>
        /// IsDataLoadedR becomes true after the recommended list is filled and IsDataLoadedN after
        /// the latest list; neither is set back to false.
        /// </summary>
        public bool IsDataLoadedR { get; private set; }
        public bool IsDataLoadedN { get; private set; }
        
        /// <summary>
        /// 加载数据
        /// </summary>
        public void LoadItemsXmlData(string url)
        {
            // Each call uses a new WebClient, so concurrent calls complete independently and each
            // appends its own items.
            WebClient webClient = new WebClient();
            webClient.OpenReadAsync(new Uri(url));
            webClient.OpenReadCompleted += this.webClient_OpenReadCompleted;
        }
        /// <summary>
        /// OpenReadCompleted 数据加载完成后事件处理
        /// </summary>
        public void webClient_OpenReadCompleted(object sender, OpenReadCompletedEventArgs e)
        {
            // On error nothing changes: both lists stay as they were and neither flag is set.
            if (e.Error != null)
            {
                return;
            }
            // The whole response is read into one string before parsing, so malformed XML makes
            // XElement.Parse throw and no items are added.
            using (StreamReader reader = new StreamReader(e.Result))
            {
                //读取Xml的字符串.
                String output = reader.ReadToEnd();
                //将xml的文本载入到XElement实例.
                XElement data = XElement.Parse(output);

                // 加载推荐项 RecommendedItemsList 和最新项 LatestItemsList
                var RecommendedItems = from z in data.Descendants("Item") where z.Element("Recommended").Value == "1" orderby z.Element("Time").Value descending select z;
                // Time is sorted as text, not as a date. Values must be fixed-width to sort by
                // age, since "9:00" compares greater than "10:00" and so comes first in this
                // descending order. This query does not filter on Recommended, so recommended
                // items also appear here.
                var LatestItems =      from z in data.Descendants("Item") orderby z.Element("Time").Value descending select z;

                // 循环处理每个节点，创建一个ItemModel对象.
                var list = RecommendedItems.Take(9);
                // Take(9) stops at nine items and yields fewer if fewer match. If an Item lacks
                // one of the elements read below, Element returns null and reading Value throws.
                // Non-numeric text makes int.Parse throw. Either exception leaves the items added
                // so far in the list, and the flags are not set.
                foreach (var y in list)
                {
                    // CotePixelsTitle and CoteContentTitle are not read here, so these items keep
                    // them null.
                    this.RecommendedItemsList.Add(new ItemModel()
                    {
                        ID = int.Parse(y.Element("ID").Value),
                        CotePixels = int.Parse(y.Element("CotePixels").Value),
                        CoteContent = int.Parse(y.Element("CoteContent").Value),
                        Topic = int.Parse(y.Element("Topic").Value),
                        Title = y.Element("Title").Value,
                        ImageURL = y.Element("ImageURL").Value,
                        ImageThumbURL = y.Element("ImageThumbURL").Value,
                        Recommended = int.Parse(y.Element("Recommended").Value),
                        Sort = int.Parse(y.Element("Sort").Value),
                        Time = y.Element("Time").Value,
                    }
                    );
                }
                this.IsDataLoadedR = true;

                // Like the recommended query, this query runs only when it is enumerated here.
                var list2 = LatestItems.Take(9);
                foreach (var y in list2)
                {
                    this.LatestItemsList.Add(new ItemModel()
                    {
                        ID = int.Parse(y.Element("ID").Value),
                        CotePixels = int.Parse(y.Element("CotePixels").Value),
                        CoteContent = int.Parse(y.Element("CoteContent").Value),
                        Topic = int.Parse(y.Element("Topic").Value),
                        Title = y.Element("Title").Value,
                        ImageURL = y.Element("ImageURL").Value,
                        ImageThumbURL = y.Element("ImageThumbURL").Value,
                        Recommended = int.Parse(y.Element("Recommended").Value),
                        Sort = int.Parse(y.Element("Sort").Value),
                        Time = y.Element("Time").Value,
                    }
                    );
                }
                this.IsDataLoadedN = true;
            }
        }

        #region 属性

        public event PropertyChangedEventHandler PropertyChanged;

        // 通知属性改变
        private void NotifyPropertyChanged(String propertyName)
        {
            // Copying to a local first means an unsubscribe between the null check and the call
            // cannot leave a null delegate to invoke.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (null != handler)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
}
