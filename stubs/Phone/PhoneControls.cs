// Stand-in of the phone's Microsoft.Phone assembly and Silverlight's System.Windows.Navigation: the frame
// and its pages, navigation, the application service's lifetime events, the app bar, the photo chooser
// and the phone's connection type.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Navigation;
using System.Windows.Threading;

namespace System.Windows.Navigation
{
    public class NavigationEventArgs : EventArgs
    {
        public NavigationEventArgs(object content, Uri uri) { Content = content; Uri = uri; }
        public object Content { get; private set; }
        public Uri Uri { get; private set; }
    }

    public class NavigationFailedEventArgs : EventArgs
    {
        public NavigationFailedEventArgs(Uri uri, Exception exception) { Uri = uri; Exception = exception; }
        public Uri Uri { get; private set; }
        public Exception Exception { get; private set; }
        public bool Handled { get; set; }
    }

    public class NavigationContext
    {
        public NavigationContext(IDictionary<string, string> queryString) { QueryString = queryString; }
        public IDictionary<string, string> QueryString { get; private set; }
    }

    public class NavigationService
    {
        readonly Microsoft.Phone.Controls.PhoneApplicationFrame frame;
        internal NavigationService(Microsoft.Phone.Controls.PhoneApplicationFrame frame) { this.frame = frame; }

        public bool Navigate(Uri source) { return frame.Navigate(source); }
        public void GoBack() { frame.GoBack(); }
        public bool CanGoBack { get { return frame.CanGoBack; } }
    }
}

namespace Microsoft.Phone.Controls
{
    public enum SupportedPageOrientation { Portrait, Landscape, PortraitOrLandscape }
    public enum PageOrientation { None, Portrait, Landscape, PortraitUp, LandscapeLeft, LandscapeRight }

    public class PhoneApplicationPage : Page
    {
        public Microsoft.Phone.Shell.ApplicationBar ApplicationBar { get; set; }
        public SupportedPageOrientation SupportedOrientations { get; set; }
        public PageOrientation Orientation { get; set; }
    }

    /// <summary>
    /// Navigate and GoBack are queued on the dispatcher. Pages shown stay on the back stack. The first
    /// frame made is the one the phone navigates to the app's first page.
    /// </summary>
    public class PhoneApplicationFrame : ContentControl
    {
        internal readonly Stack<Tuple<PhoneApplicationPage, Uri>> BackStack = new Stack<Tuple<PhoneApplicationPage, Uri>>();
        public Uri CurrentSource { get; private set; }

        public PhoneApplicationFrame()
        {
            // The size is set outright to 480 by 800 here, while in Silverlight the frame's Width
            // and Height stay unset and layout sizes it to the screen.
            Width = 480;
            Height = 800;
            if (global::Phone.Device.Frame == null) global::Phone.Device.Frame = this;
        }

        public event EventHandler<NavigationEventArgs> Navigated;
        public event EventHandler<NavigationFailedEventArgs> NavigationFailed;

        public bool CanGoBack { get { return BackStack.Count > 0; } }

        public bool Navigate(Uri source)
        {
            Dispatcher.BeginInvoke(() => Show(source));
            return true;
        }

        /// <summary>
        /// When the back stack is empty the queued step does nothing here, where Silverlight's
        /// GoBack throws InvalidOperationException.
        /// </summary>
        public void GoBack()
        {
            Dispatcher.BeginInvoke(() =>
            {
                if (BackStack.Count == 0) return;
                Tuple<PhoneApplicationPage, Uri> earlier = BackStack.Pop();
                Present(earlier.Item1, earlier.Item2);
            });
        }

        void Show(Uri source)
        {
            string[] parts = source.OriginalString.Split(new[] { '?' }, 2);
            string path = parts[0].TrimStart('/');
            System.Xml.Linq.XElement xaml = XamlLoader.Resource(Application.Current.GetType().Assembly, path);
            if (xaml == null)
            {
                if (NavigationFailed != null)
                    NavigationFailed(this, new NavigationFailedEventArgs(source, new InvalidOperationException("No XAML at " + path)));
                return;
            }
            string className = (string)xaml.Attribute(System.Xml.Linq.XName.Get("Class", XamlLoader.X));
            PhoneApplicationPage page = (PhoneApplicationPage)Activator.CreateInstance(Application.Current.GetType().Assembly.GetType(className));
            Dictionary<string, string> query = new Dictionary<string, string>();
            if (parts.Length > 1)
                foreach (string pair in parts[1].Split('&'))
                {
                    string[] kv = pair.Split(new[] { '=' }, 2);
                    query[Uri.UnescapeDataString(kv[0])] = kv.Length > 1 ? Uri.UnescapeDataString(kv[1]) : "";
                }
            page.NavigationContext = new NavigationContext(query);
            page.NavigationService = new NavigationService(this);
            PhoneApplicationPage current = Content as PhoneApplicationPage;
            if (current != null) BackStack.Push(Tuple.Create(current, CurrentSource));
            Present(page, source);
        }

        /// <summary>
        /// The page being left is not told of the navigation here, while Silverlight calls its
        /// OnNavigatedFrom.
        /// </summary>
        void Present(PhoneApplicationPage page, Uri source)
        {
            CurrentSource = source;
            Content = page;
            NavigationEventArgs args = new NavigationEventArgs(page, source);
            if (Navigated != null) Navigated(this, args);
            page.RaiseNavigatedTo(args);
        }
    }
}

namespace Microsoft.Phone.Shell
{
    public enum IdleDetectionMode { Enabled, Disabled }

    public class LaunchingEventArgs : EventArgs { }
    public class ActivatedEventArgs : EventArgs { }
    public class DeactivatedEventArgs : EventArgs { }
    public class ClosingEventArgs : EventArgs { }

    public class PhoneApplicationService
    {
        public PhoneApplicationService() { Current = this; }

        public static PhoneApplicationService Current { get; private set; }
        public IdleDetectionMode UserIdleDetectionMode { get; set; }

        public event EventHandler<LaunchingEventArgs> Launching;
        public event EventHandler<ActivatedEventArgs> Activated;
        public event EventHandler<DeactivatedEventArgs> Deactivated;
        public event EventHandler<ClosingEventArgs> Closing;

        internal void RaiseLaunching() { if (Launching != null) Launching(this, new LaunchingEventArgs()); }
        internal void RaiseActivated() { if (Activated != null) Activated(this, new ActivatedEventArgs()); }
        internal void RaiseDeactivated() { if (Deactivated != null) Deactivated(this, new DeactivatedEventArgs()); }
        internal void RaiseClosing() { if (Closing != null) Closing(this, new ClosingEventArgs()); }
    }

    [ContentProperty("Buttons")]
    public class ApplicationBar
    {
        /// <summary>
        /// Both flags start false here, while Silverlight's ApplicationBar starts visible with its
        /// menu enabled.
        /// </summary>
        public bool IsVisible { get; set; }
        public bool IsMenuEnabled { get; set; }
        public IList Buttons { get; } = new List<object>();
    }

    public class ApplicationBarIconButton
    {
        public Uri IconUri { get; set; }
        public string Text { get; set; }
        public event EventHandler Click;

        internal void PerformClick()
        {
            if (Click != null) Click(this, EventArgs.Empty);
        }
    }

    public static class SystemTray
    {
        /// <summary>
        /// The call is ignored and nothing is stored, unlike Silverlight, where it sets the
        /// attached IsVisible value that GetIsVisible reads back.
        /// </summary>
        public static void SetIsVisible(DependencyObject element, bool isVisible) { }
    }
}

namespace Microsoft.Phone.Tasks
{
    public enum TaskResult { None, OK, Cancel }

    public class TaskEventArgs : EventArgs
    {
        public TaskResult TaskResult { get; internal set; }
    }

    public class PhotoResult : TaskEventArgs
    {
        public Stream ChosenPhoto { get; internal set; }
    }

    /// <summary>Returns at once; later, on the dispatcher, brings the newest picture of the phone.</summary>
    public class PhotoChooserTask
    {
        public event EventHandler<PhotoResult> Completed;

        public void Show()
        {
            Dispatcher.Main.BeginInvoke(() =>
            {
                DirectoryInfo folder = new DirectoryInfo(Microsoft.Xna.Framework.Media.MediaLibrary.PictureFolder);
                FileInfo newest = folder.Exists ? folder.GetFiles().OrderByDescending(f => f.LastWriteTimeUtc).FirstOrDefault() : null;
                PhotoResult result = newest == null
                    ? new PhotoResult { TaskResult = TaskResult.Cancel }
                    : new PhotoResult { TaskResult = TaskResult.OK, ChosenPhoto = newest.OpenRead() };
                global::Phone.Device.PhotoChosen = newest == null ? null : newest.FullName;
                if (Completed != null) Completed(this, result);
            });
        }
    }
}

namespace Microsoft.Phone.Net.NetworkInformation
{
    public enum NetworkInterfaceType { None, Ethernet, Wireless80211, MobileBroadbandGsm }

    public static class NetworkInterface
    {
        /// <summary>The phone's connection: None after `network off`.</summary>
        public static NetworkInterfaceType NetworkInterfaceType
        {
            // Any live connection reports as Wireless80211 here, whatever the network is, while
            // the phone gives the actual interface type.
            get { return global::Phone.Device.Connected ? NetworkInterfaceType.Wireless80211 : NetworkInterfaceType.None; }
        }
    }
}
