/*
 * Fades the item control in each time it is loaded: the Loaded handler builds a storyboard that
 * animates the control's own Opacity from 0 to 1 over 0.8 seconds with an exponential ease-in-out,
 * then starts it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;

namespace ZenriVik
{
    public partial class ListBoxItem : UserControl
    {
        #region Constructor
        public ListBoxItem()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(ListBoxItem_Loaded);
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// Loaded can fire again when the item re-enters the visual tree, and each time a fresh
        /// storyboard replays the fade from fully transparent.
        /// </summary>
        void ListBoxItem_Loaded(object sender, RoutedEventArgs e)
        {
            Storyboard loadStoryBoard = getLoadStoryBoard();
            loadStoryBoard.Begin();

        }
        #endregion

        #region Service Methods
        private Storyboard getLoadStoryBoard()
        {
            Storyboard storyboard;
            double fromValue = 0;
            double toValue = 1;
            Duration duration = TimeSpan.FromSeconds(0.8);
            System.Windows.Media.Animation.IEasingFunction ease = new System.Windows.Media.Animation.ExponentialEase { EasingMode = System.Windows.Media.Animation.EasingMode.EaseInOut };
            DoubleAnimation opacityAnimation;

            storyboard = new Storyboard();
            opacityAnimation = new DoubleAnimation() { From = fromValue, To = toValue, Duration = duration, EasingFunction = ease };
            // Targets this control itself, so no named element in the XAML is needed.
            Storyboard.SetTarget(opacityAnimation, this);

            Storyboard.SetTargetProperty(opacityAnimation, new PropertyPath(UIElement.OpacityProperty));
            storyboard.Children.Add(opacityAnimation);

            return storyboard;
        }
        #endregion
    }
}
