/*
 * Holds one item's fields as parsed from an Item element of the downloaded XML. Every setter
 * stores its value and raises PropertyChanged with the property's name, even when the value is
 * unchanged. Numeric fields are parsed into int by the view models, and the rest stay as the
 * element text.
 */
using System;
using System.ComponentModel;

namespace ZenriVik.Models
{
    /// <summary>
    /// 单项
    /// </summary>
    public class ItemModel : INotifyPropertyChanged
    {
        #region 变量

        /// <summary>
        /// The backing fields start at 0 or null until a view model's object initializer assigns
        /// them.
        /// </summary>
        private int _ID;
        private int _CotePixels;
        /// <summary>
        /// This field and _CoteContentTitle are set only by ItemViewModel; items built by
        /// MainViewModel leave both null.
        /// </summary>
        private string _CotePixelsTitle;
        private int _CoteContent;
        private string _CoteContentTitle;
        private int _Topic;
        private string _Title;
        private string _ImageURL;
        private string _ImageThumbURL;
        /// <summary>
        /// MainViewModel keeps an item in its recommended list only when the source text for this
        /// value is exactly "1".
        /// </summary>
        private int _Recommended;
        private int _Sort;
        /// <summary>
        /// Kept as text; both view models order items by this string, not by a parsed date.
        /// </summary>
        private string _Time;
        #endregion

        #region 属性

        public event PropertyChangedEventHandler PropertyChanged;

        public int ID
        {
            get { return _ID; }
            set
            {
                // An assignment in an object initializer runs before anyone can subscribe, so it
                // stores the value and the notify call finds no handler.
                _ID = value;
                NotifyPropertyChanged("ID");
            }
        }

        public int CotePixels
        {
            get { return _CotePixels; }
            set
            {
                _CotePixels = value;
                NotifyPropertyChanged("CotePixels");
            }
        }

        /// <summary>
        /// Only the detail feed read by ItemViewModel supplies this title.
        /// </summary>
        public string CotePixelsTitle
        {
            get { return _CotePixelsTitle; }
            set
            {
                _CotePixelsTitle = value;
                NotifyPropertyChanged("CotePixelsTitle");
            }
        }

        public int CoteContent
        {
            get { return _CoteContent; }
            set
            {
                _CoteContent = value;
                NotifyPropertyChanged("CoteContent");
            }
        }
        /// <summary>
        /// Filled only from the detail feed, like CotePixelsTitle.
        /// </summary>
        public string CoteContentTitle
        {
            get { return _CoteContentTitle; }
            set
            {
                _CoteContentTitle = value;
                NotifyPropertyChanged("CoteContentTitle");
            }
        }

        public int Topic
        {
            get { return _Topic; }
            set
            {
                _Topic = value;
                NotifyPropertyChanged("Topic");
            }
        }

        public string Title
        {
            get { return _Title; }
            set
            {
                _Title = value;
                NotifyPropertyChanged("Title");
            }
        }

        public string ImageURL
        {
            get { return _ImageURL; }
            set
            {
                _ImageURL = value;
                NotifyPropertyChanged("ImageURL");
            }
        }

        public string ImageThumbURL
        {
            get { return _ImageThumbURL; }
            set
            {
                _ImageThumbURL = value;
                NotifyPropertyChanged("ImageThumbURL");
            }
        }

        public int Recommended
        {
            get { return _Recommended; }
            set
            {
                _Recommended = value;
                NotifyPropertyChanged("Recommended");
            }
        }

        public int Sort
        {
            get { return _Sort; }
            set
            {
                _Sort = value;
                NotifyPropertyChanged("Sort");
            }
        }

         /// <summary>
         /// Stored exactly as read from the Time element, with no parsing or validation.
         /// </summary>
         public string Time
        {
            get { return _Time; }
            set
            {
                _Time = value;
                NotifyPropertyChanged("Time");
            }
        }

        /// <summary>
        /// When no handler is subscribed, this does nothing.
        /// </summary>
        private void NotifyPropertyChanged(String propertyName)
        {
            if (null != PropertyChanged)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

    }
}
