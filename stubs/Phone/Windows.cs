// Stand-in of Silverlight for Windows Phone's System.Windows core: dependency properties, elements,
// the element tree (data context, names, Loaded), the application object and message boxes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Interop;
using System.Windows.Resources;
using System.Windows.Threading;

namespace System.Windows
{
    public delegate void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e);
    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public class RoutedEventArgs : EventArgs { }

    public class PropertyMetadata
    {
        public PropertyMetadata(object defaultValue) { DefaultValue = defaultValue; }
        public PropertyMetadata(PropertyChangedCallback propertyChangedCallback) { Callback = propertyChangedCallback; }
        public PropertyMetadata(object defaultValue, PropertyChangedCallback propertyChangedCallback) { DefaultValue = defaultValue; Callback = propertyChangedCallback; }
        internal object DefaultValue;
        internal PropertyChangedCallback Callback;
    }

    public class DependencyProperty
    {
        internal string Name;
        internal PropertyMetadata Metadata;

        /// <summary>
        /// The property type and owner type are ignored, so SetValue takes a value of any type,
        /// where Silverlight rejects one that doesn't fit the registered type; with no metadata the
        /// default is null.
        /// </summary>
        public static DependencyProperty Register(string name, Type propertyType, Type ownerType, PropertyMetadata typeMetadata)
        {
            return new DependencyProperty { Name = name, Metadata = typeMetadata ?? new PropertyMetadata(null) };
        }

        public static DependencyProperty RegisterAttached(string name, Type propertyType, Type ownerType, PropertyMetadata defaultMetadata)
        {
            return Register(name, propertyType, ownerType, defaultMetadata);
        }
    }

    public class DependencyPropertyChangedEventArgs : EventArgs
    {
        internal DependencyPropertyChangedEventArgs(DependencyProperty property, object oldValue, object newValue)
        {
            Property = property; OldValue = oldValue; NewValue = newValue;
        }
        public DependencyProperty Property { get; private set; }
        public object OldValue { get; private set; }
        public object NewValue { get; private set; }
    }

    public class DependencyObject
    {
        readonly Dictionary<DependencyProperty, object> values = new Dictionary<DependencyProperty, object>();

        public Dispatcher Dispatcher { get { return Dispatcher.Main; } }

        public object GetValue(DependencyProperty dp)
        {
            object value;
            return values.TryGetValue(dp, out value) ? value : dp.Metadata.DefaultValue;
        }

        public void SetValue(DependencyProperty dp, object value)
        {
            object old = GetValue(dp);
            values[dp] = value;
            if (!Equals(old, value) && dp.Metadata.Callback != null)
                dp.Metadata.Callback(this, new DependencyPropertyChangedEventArgs(dp, old, value));
        }
    }

    public enum VerticalAlignment { Top, Center, Bottom, Stretch }

    public struct Thickness
    {
        public Thickness(double left, double top, double right, double bottom) : this()
        {
            Left = left; Top = top; Right = right; Bottom = bottom;
        }
        public double Left { get; set; }
        public double Top { get; set; }
        public double Right { get; set; }
        public double Bottom { get; set; }
    }

    public struct Duration
    {
        public Duration(TimeSpan timeSpan) : this() { TimeSpan = timeSpan; }
        public TimeSpan TimeSpan { get; private set; }
        public static implicit operator Duration(TimeSpan timeSpan) { return new Duration(timeSpan); }
    }

    public class PropertyPath
    {
        public PropertyPath(object parameter) { Parameter = parameter; }
        internal object Parameter;
    }

    public class Style { }

    public class ResourceDictionary : Dictionary<object, object> { }

    /// <summary>Builds its XAML anew for each LoadContent.</summary>
    public class DataTemplate : DependencyObject
    {
        internal System.Xml.Linq.XElement Xaml;
        internal object Root;

        public DependencyObject LoadContent()
        {
            Dictionary<string, object> scope = new Dictionary<string, object>();
            FrameworkElement content = (FrameworkElement)XamlLoader.Create(Xaml, Root, scope);
            content.NameScope = scope;
            return content;
        }
    }

    public class UIElement : DependencyObject
    {
        public static readonly DependencyProperty OpacityProperty =
            DependencyProperty.Register("Opacity", typeof(double), typeof(UIElement), new PropertyMetadata(1.0));

        public double Opacity
        {
            get { return (double)GetValue(OpacityProperty); }
            set { SetValue(OpacityProperty, value); }
        }
    }

    public class FrameworkElement : UIElement
    {
        public string Name { get; set; }
        public double Width { get; set; } = double.NaN;
        public double Height { get; set; } = double.NaN;
        public Thickness Margin { get; set; }
        public VerticalAlignment VerticalAlignment { get; set; }
        public Style Style { get; set; }
        public FrameworkElement Parent { get; private set; }

        public event RoutedEventHandler Loaded;

        object dataContext;
        bool hasDataContext;

        /// <summary>Inherited from the parent where not set here.</summary>
        public object DataContext
        {
            get { return hasDataContext ? dataContext : Parent == null ? null : Parent.DataContext; }
            set { dataContext = value; hasDataContext = true; RefreshBindings(); }
        }

        /// <summary>
        /// No layout pass runs here: the size is the set Width, else the parent's ActualWidth less
        /// the horizontal margins, else 0 at the root. For example, a 480-wide parent and margins
        /// of 12 and 12 give 456. In Silverlight, ActualWidth comes from layout and is 0 before it.
        /// </summary>
        public double ActualWidth
        {
            get { return !double.IsNaN(Width) ? Width : Parent == null ? 0 : Parent.ActualWidth - Margin.Left - Margin.Right; }
        }

        public double ActualHeight
        {
            get { return !double.IsNaN(Height) ? Height : Parent == null ? 0 : Parent.ActualHeight - Margin.Top - Margin.Bottom; }
        }

        internal Dictionary<string, object> NameScope;
        internal readonly List<Action> Bindings = new List<Action>();
        internal List<VisualStateGroup> VisualStateGroups = new List<VisualStateGroup>();
        internal bool IsLive;

        public object FindName(string name)
        {
            for (FrameworkElement e = this; e != null; e = e.Parent)
            {
                object found;
                if (e.NameScope != null)
                    return e.NameScope.TryGetValue(name, out found) ? found : null;
            }
            return null;
        }

        internal virtual IEnumerable<FrameworkElement> VisualChildren { get { return Enumerable.Empty<FrameworkElement>(); } }

        internal void AttachChild(object child)
        {
            FrameworkElement element = child as FrameworkElement;
            if (element == null) return;
            element.Parent = this;
            element.RefreshBindings();
            if (IsLive) element.SetLive(true);
        }

        internal void DetachChild(object child)
        {
            FrameworkElement element = child as FrameworkElement;
            if (element == null || element.Parent != this) return;
            element.SetLive(false);
            element.Parent = null;
        }

        internal void RefreshBindings()
        {
            foreach (Action binding in Bindings) binding();
            foreach (FrameworkElement child in VisualChildren.ToList()) child.RefreshBindings();
        }

        /// <summary>Joining the shown tree queues Loaded on the dispatcher.</summary>
        internal void SetLive(bool live)
        {
            if (IsLive != live)
            {
                IsLive = live;
                if (live)
                    Dispatcher.Main.BeginInvoke(() => { if (IsLive && Loaded != null) Loaded(this, new RoutedEventArgs()); });
            }
            foreach (FrameworkElement child in VisualChildren.ToList()) child.SetLive(live);
        }
    }

    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        public ApplicationUnhandledExceptionEventArgs(Exception ex, bool handled) { ExceptionObject = ex; Handled = handled; }
        public Exception ExceptionObject { get; set; }
        public bool Handled { get; set; }
    }

    [Markup.ContentProperty("ApplicationLifetimeObjects")]
    public class Application
    {
        public Application()
        {
            Current = this;
            Resources = new ResourceDictionary();
            ApplicationLifetimeObjects = new List<object>();
            Host = new SilverlightHost();
        }

        public static Application Current { get; private set; }
        public ResourceDictionary Resources { get; private set; }
        public IList ApplicationLifetimeObjects { get; private set; }
        public SilverlightHost Host { get; private set; }

        UIElement rootVisual;
        public UIElement RootVisual
        {
            get { return rootVisual; }
            set
            {
                rootVisual = value;
                FrameworkElement element = value as FrameworkElement;
                if (element != null) element.SetLive(true);
            }
        }

        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;
        public event EventHandler Exit;

        internal bool RaiseUnhandledException(Exception ex)
        {
            ApplicationUnhandledExceptionEventArgs args = new ApplicationUnhandledExceptionEventArgs(ex, false);
            if (UnhandledException != null) UnhandledException(this, args);
            return args.Handled;
        }

        internal void RaiseExit()
        {
            if (Exit != null) Exit(this, EventArgs.Empty);
        }

        public static void LoadComponent(object component, Uri resourceLocator)
        {
            XamlLoader.LoadComponent(component, resourceLocator);
        }

        /// <summary>A file of the app's package, or null where there is none.</summary>
        public static StreamResourceInfo GetResourceStream(Uri uriResource)
        {
            // The path, with its leading slashes removed, is used as the manifest resource name,
            // and a "/Assembly;component/path" form is not split out, unlike Silverlight, which
            // reads that form from the named assembly.
            Stream stream = Current.GetType().Assembly.GetManifestResourceStream(uriResource.OriginalString.TrimStart('/'));
            return stream == null ? null : new StreamResourceInfo(stream);
        }

        /// <summary>The phone theme's resources that the app's XAML names.</summary>
        internal static readonly ResourceDictionary Theme = new ResourceDictionary
        {
            { "PhoneFontFamilyNormal", new Media.FontFamily("Segoe WP") },
            { "PhoneFontSizeNormal", 20.0 },
            { "PhoneForegroundBrush", new Media.SolidColorBrush() },
            { "PhoneTextNormalStyle", new Style() },
            { "PhoneTextTitle1Style", new Style() },
            { "PhoneTextTitle2Style", new Style() },
            { "PhoneTextSubtleStyle", new Style() },
        };
    }

    public class Deployment : DependencyObject
    {
        public static Deployment Current { get; } = new Deployment();
    }

    public enum MessageBoxButton { OK }
    public enum MessageBoxResult { None, OK, Cancel }

    /// <summary>Shows its text on the phone's screen and answers OK.</summary>
    public static class MessageBox
    {
        public static MessageBoxResult Show(string messageBoxText)
        {
            return Show(messageBoxText, null, MessageBoxButton.OK);
        }

        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            global::Phone.Device.Messages.Add(caption == null ? messageBoxText : caption + ": " + messageBoxText);
            return MessageBoxResult.OK;
        }
    }

    public class VisualState
    {
        public string Name { get; set; }
    }

    public class VisualStateChangedEventArgs : EventArgs
    {
        public VisualState NewState { get; internal set; }
    }

    public class VisualStateGroup
    {
        public string Name { get; set; }
        public VisualState CurrentState { get; private set; }
        public event EventHandler<VisualStateChangedEventArgs> CurrentStateChanged;

        /// <summary>
        /// Any name is accepted and a fresh VisualState is made for it, while Silverlight's
        /// VisualStateManager.GoToState moves only to a state defined in the group and returns
        /// false otherwise.
        /// </summary>
        internal void GoToState(string name)
        {
            VisualStateChangedEventArgs args = new VisualStateChangedEventArgs { NewState = new VisualState { Name = name } };
            CurrentState = args.NewState;
            if (CurrentStateChanged != null) CurrentStateChanged(this, args);
        }
    }

    public static class VisualStateManager
    {
        public static IList GetVisualStateGroups(FrameworkElement obj)
        {
            return obj.VisualStateGroups;
        }
    }
}

namespace System.Windows.Markup
{
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public sealed class ContentPropertyAttribute : Attribute
    {
        public ContentPropertyAttribute(string name) { Name = name; }
        public string Name { get; private set; }
    }
}

namespace System.Windows.Interop
{
    public class SilverlightHost
    {
        public Settings Settings { get; } = new Settings();
    }

    public class Settings
    {
        public bool EnableFrameRateCounter { get; set; }
    }
}

namespace System.Windows.Resources
{
    public class StreamResourceInfo
    {
        public StreamResourceInfo(Stream stream) { Stream = stream; }
        public Stream Stream { get; private set; }
    }
}

namespace System.Windows.Ink
{
    // Imported by the app; nothing of it is used.
    internal static class InkNamespace { }
}

namespace System.ComponentModel
{
    public static class DesignerProperties
    {
        public static bool IsInDesignTool { get { return false; } }
    }
}
