// Stand-in of the phone itself: launches the app as the phone does (its Application subclass, Launching,
// the manifest's DefaultTask page), runs the dispatcher, takes a person's input and shows the screen.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Xml.Linq;
using Coding4Fun.Phone.Controls;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

namespace Phone
{
    public static class Device
    {
        public static PhoneApplicationFrame Frame { get; internal set; }
        public static List<string> Messages { get; } = new List<string>();
        public static bool Connected { get; private set; } = true;
        public static bool Ended { get; private set; }
        public static AboutPrompt Prompt { get; internal set; }
        public static string PhotoChosen { get; internal set; }
        public static Exception Crash { get; private set; }

        public static PhoneApplicationPage Page { get { return Frame == null ? null : Frame.Content as PhoneApplicationPage; } }

        /// <summary>Creates the app's Application subclass, raises Launching and shows the first page.</summary>
        public static void Launch(Assembly app)
        {
            // The earlier run's pages are gone with it: their lists follow no collection any more.
            if (Frame != null)
                foreach (PhoneApplicationPage page in Frame.BackStack.Select(e => e.Item1).Concat(new[] { Page }).Where(p => p != null))
                    TearDown(page);
            Frame = null; Prompt = null; Crash = null; PhotoChosen = null; Ended = false;
            Messages.Clear();
            Dispatcher.Main.Install();
            XElement manifest = XElement.Load(app.GetManifestResourceStream("WMAppManifest.xml"));
            string first = manifest.Descendants().First(e => e.Name.LocalName == "DefaultTask").Attribute("NavigationPage").Value;
            Type type = app.GetTypes().First(t => t.IsSubclassOf(typeof(Application)));
            Guard(() =>
            {
                Activator.CreateInstance(type);
                PhoneApplicationService.Current.RaiseLaunching();
                Frame.Navigate(new Uri("/" + first, UriKind.Relative));
            });
            Settle();
        }

        static void TearDown(FrameworkElement element)
        {
            if (element is ListBox) ((ListBox)element).ItemsSource = null;
            foreach (FrameworkElement child in element.VisualChildren.ToList()) TearDown(child);
        }

        /// <summary>Runs an action on the UI thread; an exception the app leaves unhandled closes it.</summary>
        internal static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                if (ex is TargetInvocationException && ex.InnerException != null) ex = ex.InnerException;
                if (Application.Current != null && Application.Current.RaiseUnhandledException(ex)) return;
                Crash = ex;
                Close();
            }
        }

        /// <summary>Lets the phone run until the dispatcher is idle and no download is outstanding, at most 10 s.</summary>
        public static void Settle()
        {
            Dispatcher.Main.Install();
            TimeSpan end = Dispatcher.Main.Clock.Elapsed + TimeSpan.FromSeconds(10);
            while (!Ended && Dispatcher.Main.Clock.Elapsed < end)
            {
                if (Dispatcher.Main.RunOne()) continue;
                if (Dispatcher.Main.Outstanding == 0) break;
                Dispatcher.Main.WaitForWork(TimeSpan.FromMilliseconds(20));
            }
        }

        public static void Wait(double seconds)
        {
            Dispatcher.Main.Install();
            TimeSpan end = Dispatcher.Main.Clock.Elapsed + TimeSpan.FromSeconds(seconds);
            while (!Ended && Dispatcher.Main.Clock.Elapsed < end)
                if (!Dispatcher.Main.RunOne()) Dispatcher.Main.WaitForWork(TimeSpan.FromMilliseconds(20));
            Settle();
        }

        static void Do(Action action)
        {
            Dispatcher.Main.Install();
            Guard(action);
            Settle();
        }

        public static T Find<T>(string name) where T : class
        {
            T found = Page.FindName(name) as T;
            if (found == null) throw new ArgumentException("No " + typeof(T).Name + " named " + name + " on the page");
            return found;
        }

        public static void Tap(string name, int index)
        {
            ListBox list = Find<ListBox>(name);
            if (index < 0 || index >= list.Entries.Count) throw new ArgumentException("No entry " + index + " in " + name);
            // Setting the selected index stands in for the tap; the entry's own touch events,
            // which a phone raises on a tap, are not raised here.
            Do(() => list.SelectedIndex = index);
        }
        public static void Click(string name) { ButtonBase button = Find<ButtonBase>(name); Do(button.PerformClick); }

        public static void AppBar(string text)
        {
            ApplicationBarIconButton button = Page.ApplicationBar.Buttons.OfType<ApplicationBarIconButton>().First(b => b.Text == text);
            Do(button.PerformClick);
        }

        public static void Type(string name, string text)
        {
            TextBox box = Find<TextBox>(name);
            Do(() => { box.Focus(); box.Text = text; });
        }

        /// <summary>Flicks the list to its end and lets it stop.</summary>
        public static void Scroll(string name)
        {
            ScrollViewer viewer = Find<ListBox>(name).ScrollViewer;
            VisualStateGroup states = viewer.ItemsHost.VisualStateGroups[0];
            Do(() =>
            {
                // The offset jumps straight to the end, and both states are entered in one step;
                // on a phone a flick scrolls over time through intermediate offsets.
                viewer.VerticalOffset = Math.Max(0, viewer.ExtentHeight - viewer.ViewportHeight);
                states.GoToState("Scrolling");
                states.GoToState("NotScrolling");
            });
        }

        public static void Ok() { Do(() => { if (Prompt != null) Prompt.Dismiss(); }); }

        /// <summary>The Back key: the page before, or on the first page the app closes.</summary>
        public static void Back() { Do(() => { if (Frame.CanGoBack) Frame.GoBack(); else Close(); }); }

        public static void Network(bool on) { Connected = on; }

        /// <summary>
        /// This stub raises only Deactivated; on a phone the current page also gets
        /// OnNavigatedFrom, and the app may then be tombstoned.
        /// </summary>
        public static void Deactivate() { Do(PhoneApplicationService.Current.RaiseDeactivated); }

        public static void Activate()
        {
            Do(() =>
            {
                PhoneApplicationService.Current.RaiseActivated();
                Page.RaiseNavigatedTo(new System.Windows.Navigation.NavigationEventArgs(Page, Frame.CurrentSource));
            });
        }

        /// <summary>Closing, then Application.Exit; the phone then ends.</summary>
        public static void Close()
        {
            if (Ended) return;
            Ended = true;
            if (PhoneApplicationService.Current != null) PhoneApplicationService.Current.RaiseClosing();
            if (Application.Current != null) Application.Current.RaiseExit();
        }

        /// <summary>What a person sees now, and the message boxes shown since the last look.</summary>
        public static string Screen()
        {
            List<string> lines = new List<string>();
            if (Page != null && !Ended)
            {
                lines.Add("page: " + Page.GetType().FullName);
                Describe(Page, lines);
                if (Page.ApplicationBar != null)
                    lines.Add("appbar: " + string.Join(" | ", Page.ApplicationBar.Buttons.OfType<ApplicationBarIconButton>().Select(b => b.Text)));
                if (Prompt != null)
                {
                    lines.Add("prompt: " + Prompt.Title);
                    if (Prompt.Body is FrameworkElement) Describe((FrameworkElement)Prompt.Body, lines);
                }
            }
            lines.AddRange(Messages.Select(m => "message: " + m));
            Messages.Clear();
            if (PhotoChosen != null) lines.Add("photo chooser: " + PhotoChosen);
            PhotoChosen = null;
            if (Crash != null) lines.Add("unhandled exception: " + Crash.GetType().Name + ": " + Crash.Message);
            if (Ended) lines.Add("app closed");
            return string.Join(Environment.NewLine, lines) + Environment.NewLine;
        }

        static void Describe(FrameworkElement element, List<string> lines)
        {
            if (element is ListBox)
            {
                ListBox list = (ListBox)element;
                lines.Add("listbox " + list.Name + ": " + list.Entries.Count + " entries");
                for (int i = 0; i < list.Entries.Count; i++)
                {
                    List<string> entry = new List<string>();
                    Describe((FrameworkElement)list.Entries[i], entry);
                    lines.Add("  [" + i + "] " + string.Join(" | ", entry));
                }
            }
            else if (element is TextBlock)
            {
                if (!string.IsNullOrEmpty(((TextBlock)element).Text)) lines.Add("text: " + ((TextBlock)element).Text);
            }
            else if (element is TextBox)
                lines.Add("textbox " + element.Name + ": " + ((TextBox)element).Text);
            else if (element is Image)
                lines.Add("image: " + Describe(((Image)element).Source as BitmapSource));
            else if (element is ButtonBase)
                lines.Add("button " + element.Name + ": " + ((ButtonBase)element).Content);
            else if (element is ProgressOverlay)
            {
                if (((ProgressOverlay)element).IsShown) lines.Add("overlay: shown");
            }
            else
                foreach (FrameworkElement child in element.VisualChildren) Describe(child, lines);
        }

        static string Describe(BitmapSource source)
        {
            if (source == null) return "(none)";
            if (source.PixelWidth > 0) return source.PixelWidth + "x" + source.PixelHeight + " picture";
            BitmapImage image = source as BitmapImage;
            return image != null && image.UriSource != null ? image.UriSource.ToString() : "(none)";
        }
    }
}
