/*
 * Holds one topic's ID, two titles, image URL, description and sort value for binding, and raises
 * PropertyChanged with the property's name on every set, even when the value does not change.
 */
using System.ComponentModel;

namespace ZenriVik.Models
{
    public class TopicModel : INotifyPropertyChanged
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
        /// Filled from the Description element, and TopicsViewModel throws if that element is
        /// missing.
        /// </summary>
        private string _Description;
        public string Description
        {
            get { return _Description; }
            set { _Description = value; this.NotifyPropertyChanged("Description"); }
        }

        /// <summary>
        /// TopicsViewModel orders its list by ID, so this value does not affect the order shown.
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
        /// Raises nothing while no handler is subscribed, and each setter passes its own property
        /// name.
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
