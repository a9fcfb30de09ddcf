/*
 * Bound by DetailsPage through its ListBoxAbout, and shown as the AboutPrompt body.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace ZenriVik.Pages
{
    public partial class ImageAboutControl : UserControl
    {
        public ImageAboutControl()
        {
            InitializeComponent();
        }
    }
}
