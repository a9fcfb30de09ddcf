// Stand-in of Silverlight for Windows Phone's System.Windows.Controls: the controls the app's XAML and
// code use. No layout and no rendering; a ListBox makes one entry per item of its ItemsSource.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using System.Windows.Media;

namespace System.Windows.Controls
{
    public enum Orientation { Vertical, Horizontal }

    public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);

    public class SelectionChangedEventArgs : RoutedEventArgs
    {
        public SelectionChangedEventArgs(IList removedItems, IList addedItems) { RemovedItems = removedItems; AddedItems = addedItems; }
        public IList RemovedItems { get; private set; }
        public IList AddedItems { get; private set; }
    }

    /// <summary>Children of an element: adding one sets its parent.</summary>
    public class UIElementCollection : Collection<UIElement>
    {
        readonly FrameworkElement owner;
        internal UIElementCollection(FrameworkElement owner) { this.owner = owner; }

        protected override void InsertItem(int index, UIElement item) { base.InsertItem(index, item); owner.AttachChild(item); }
        protected override void RemoveItem(int index) { owner.DetachChild(this[index]); base.RemoveItem(index); }
        protected override void ClearItems() { foreach (UIElement item in this) owner.DetachChild(item); base.ClearItems(); }
    }

    public class Control : FrameworkElement
    {
        public FontFamily FontFamily { get; set; }
        public double FontSize { get; set; }
        public Brush Foreground { get; set; }
    }

    [ContentProperty("Content")]
    public class ContentControl : Control
    {
        object content;
        public object Content
        {
            get { return content; }
            set { DetachChild(content); content = value; AttachChild(value); }
        }

        internal override IEnumerable<FrameworkElement> VisualChildren
        {
            get { return content is FrameworkElement ? new[] { (FrameworkElement)content } : Enumerable.Empty<FrameworkElement>(); }
        }
    }

    public class UserControl : ContentControl { }

    public class Page : UserControl
    {
        public System.Windows.Navigation.NavigationService NavigationService { get; internal set; }
        public System.Windows.Navigation.NavigationContext NavigationContext { get; internal set; }

        protected virtual void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e) { }

        internal void RaiseNavigatedTo(System.Windows.Navigation.NavigationEventArgs e) { OnNavigatedTo(e); }
    }

    [ContentProperty("Children")]
    public class Panel : FrameworkElement
    {
        public Panel() { Children = new UIElementCollection(this); }
        public UIElementCollection Children { get; private set; }
        public Brush Background { get; set; }

        internal override IEnumerable<FrameworkElement> VisualChildren { get { return Children.OfType<FrameworkElement>(); } }
    }

    public class StackPanel : Panel
    {
        public Orientation Orientation { get; set; }
    }

    public enum GridUnitType { Auto, Pixel, Star }

    public struct GridLength
    {
        public GridLength(double value, GridUnitType type) : this() { Value = value; GridUnitType = type; }
        public double Value { get; private set; }
        public GridUnitType GridUnitType { get; private set; }
    }

    public class RowDefinition
    {
        public GridLength Height { get; set; }
    }

    public class Grid : Panel
    {
        public static readonly DependencyProperty RowProperty =
            DependencyProperty.RegisterAttached("Row", typeof(int), typeof(Grid), new PropertyMetadata(0));

        public List<RowDefinition> RowDefinitions { get; } = new List<RowDefinition>();

        public static void SetRow(FrameworkElement element, int value) { element.SetValue(RowProperty, value); }
        public static int GetRow(FrameworkElement element) { return (int)element.GetValue(RowProperty); }
    }

    public class Image : FrameworkElement
    {
        public ImageSource Source { get; set; }
        public Stretch Stretch { get; set; }
    }

    public class TextBlock : FrameworkElement
    {
        public string Text { get; set; }
    }

    public class TextBox : Control
    {
        public string Text { get; set; } = "";
        public event RoutedEventHandler GotFocus;

        /// <summary>
        /// In this stub this only raises GotFocus and returns nothing; Silverlight's Control.Focus
        /// is public and returns whether the control took focus.
        /// </summary>
        internal void Focus()
        {
            if (GotFocus != null) GotFocus(this, new RoutedEventArgs());
        }
    }

    public class Button : ButtonBase { }

    /// <summary>The list's scroller: its first child holds the VisualStateGroup "ScrollStates".</summary>
    public class ScrollViewer : ContentControl
    {
        internal const double EntryHeight = 100;
        internal readonly StackPanel ItemsHost = new StackPanel();

        public ScrollViewer()
        {
            ItemsHost.VisualStateGroups.Add(new VisualStateGroup { Name = "ScrollStates" });
            Content = ItemsHost;
        }

        /// <summary>
        /// This stub fixes the height at 800; in Silverlight the viewport height comes from the
        /// ScrollViewer's laid-out size, which this stub never computes.
        /// </summary>
        public double ViewportHeight { get { return 800; } }
        /// <summary>
        /// This stub counts each entry as EntryHeight (100), so 12 entries give 1200; Silverlight
        /// measures the real content instead.
        /// </summary>
        public double ExtentHeight { get { return ItemsHost.Children.Count * EntryHeight; } }
        public double VerticalOffset { get; internal set; }
    }

    public class ListBox : Selector
    {
        internal readonly ScrollViewer ScrollViewer = new ScrollViewer();
        readonly List<object> items = new List<object>();

        public ListBox() { AttachChild(ScrollViewer); }

        internal override IEnumerable<FrameworkElement> VisualChildren { get { return new[] { ScrollViewer }; } }

        public DataTemplate ItemTemplate { get; set; }

        IEnumerable itemsSource;
        public IEnumerable ItemsSource
        {
            get { return itemsSource; }
            set
            {
                if (ReferenceEquals(itemsSource, value)) return;
                INotifyCollectionChanged old = itemsSource as INotifyCollectionChanged;
                if (old != null) old.CollectionChanged -= ItemsChanged;
                itemsSource = value;
                INotifyCollectionChanged now = value as INotifyCollectionChanged;
                if (now != null) now.CollectionChanged += ItemsChanged;
                Regenerate();
            }
        }

        void ItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add && e.NewItems.Count == 1 && e.NewStartingIndex >= 0)
                Insert(e.NewStartingIndex, e.NewItems[0]);
            else if (e.Action == NotifyCollectionChangedAction.Remove && e.OldItems.Count == 1)
            {
                items.RemoveAt(e.OldStartingIndex);
                ScrollViewer.ItemsHost.Children.RemoveAt(e.OldStartingIndex);
            }
            else
                Regenerate();
        }

        void Regenerate()
        {
            SelectedIndex = -1;
            items.Clear();
            ScrollViewer.ItemsHost.Children.Clear();
            if (itemsSource != null)
                foreach (object item in itemsSource.Cast<object>().ToList()) Insert(items.Count, item);
        }

        void Insert(int index, object item)
        {
            FrameworkElement entry;
            // Without a template this stub makes each entry a bare TextBlock holding the item's
            // text; Silverlight's ListBox wraps each item in a ListBoxItem container that shows
            // it.
            if (ItemTemplate != null)
                entry = (FrameworkElement)ItemTemplate.LoadContent();
            else
                entry = new TextBlock { Text = item == null ? "" : item.ToString() };
            entry.DataContext = item;
            items.Insert(index, item);
            ScrollViewer.ItemsHost.Children.Insert(index, entry);
        }

        internal IList<UIElement> Entries { get { return ScrollViewer.ItemsHost.Children; } }

        int selectedIndex = -1;
        public int SelectedIndex
        {
            get { return selectedIndex; }
            set
            {
                if (value < -1 || value >= items.Count) throw new ArgumentOutOfRangeException("value");
                if (value == selectedIndex) return;
                object old = SelectedItem;
                selectedIndex = value;
                OnSelectionChanged(new SelectionChangedEventArgs(old == null ? new object[0] : new[] { old },
                                                                 SelectedItem == null ? new object[0] : new[] { SelectedItem }));
            }
        }

        public object SelectedItem { get { return selectedIndex < 0 ? null : items[selectedIndex]; } }
    }
}

namespace System.Windows.Controls.Primitives
{
    public class ButtonBase : ContentControl
    {
        public event RoutedEventHandler Click;

        internal void PerformClick()
        {
            if (Click != null) Click(this, new RoutedEventArgs());
        }
    }

    public class Selector : Control
    {
        public event SelectionChangedEventHandler SelectionChanged;

        internal void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            if (SelectionChanged != null) SelectionChanged(this, e);
        }
    }
}
