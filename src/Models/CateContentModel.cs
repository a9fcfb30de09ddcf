/*
 * Holds one category's ID, two titles, image URL and sort value for binding, and raises
 * PropertyChanged with the property's name on every set, even when the value does not change.
 */
using System.ComponentModel;

namespace ZenriVik.Models
{
    public class CateContentModel : INotifyPropertyChanged
    {
        private int _ID;
        public int ID
        {
            get { return _ID; }
            set { _ID = value; this.NotifyPropertyChanged("ID"); }
        }

        private string _TitleCN;
        public string TitleCN
        {
            get { return _TitleCN; }
            set { _TitleCN = value; this.NotifyPropertyChanged("TitleCN"); }
        }

        private string _TitleEN;
        public string TitleEN
        {
            get { return _TitleEN; }
            set { _TitleEN = value; this.NotifyPropertyChanged("TitleEN"); }
        }

        private string _ImageURL;
        public string ImageURL
        {
            get { return _ImageURL; }
            set { _ImageURL = value; this.NotifyPropertyChanged("ImageURL"); }
        }

        /// <summary>
        /// CateContentViewModel copies this from the XML but orders its list by ID, not by this
        /// value.
        /// </summary>
        private int _Sort;
        public int Sort
        {
            get { return _Sort; }
            set { _Sort = value; this.NotifyPropertyChanged("Sort"); }
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Does nothing while no handler is subscribed, and the name must match the property for a
        /// binding to refresh.
        /// </summary>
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
