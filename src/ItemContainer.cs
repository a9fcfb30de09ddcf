/*
 * Queues a UI load for each non-null ItemModel assigned to ItemObject. The property's change
 * callback forwards to the instance, which wraps UILoadHandler in a UILoadAction and pushes it
 * onto one LoadService shared by every container. When that action is invoked with a handler, the
 * container's Content becomes a new ListBoxItem with that handler attached to its Loaded event.
 */
namespace ZenriVik
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using ZenriVik.Models;

    /// <summary>
    /// ListItem容器
    /// </summary>
    public class ItemContainer : ContentControl
    {
        // 当前的ListItem
        public ItemModel ItemObject
        {
            get { return (ItemModel)GetValue(ItemObjectProperty); }
            set { SetValue(ItemObjectProperty, value); }
        }
        /// <summary>
        /// Default is null, and the callback runs on every change of the value, including a change
        /// back to null.
        /// </summary>
        public static DependencyProperty ItemObjectProperty = DependencyProperty.Register(
                "ItemObject",
                typeof(ItemModel),
                typeof(ItemContainer),
                new PropertyMetadata(null, new PropertyChangedCallback(OnItemPropertyChanged)));

        /// <summary>
        /// Static, so the actions queued by all ItemContainer instances go into this one
        /// LoadService.
        /// </summary>
        private static LoadService mLoadService = new LoadService();

        /// <summary>
        /// ListItem改变触发
        /// </summary>
        private static void OnItemPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.Property == ItemObjectProperty) // 如果是ItemObjectProperty属性改变。
            {
                (d as ItemContainer).OnListItemPropertyChanged(e);
            }
        }

        /// <summary>
        /// ListItem改变触发
        /// </summary>
        private void OnListItemPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            // Any exception from queuing is caught and dropped, so assigning ItemObject never
            // throws out of the change callback.
            try
            {
                RefreshItem(e.NewValue as ItemModel);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// ListItem改变触发
        /// </summary>
        private void RefreshItem(ItemModel item)
        {
            // A null item queues nothing and leaves the current Content in place.
            if (null == item)
            {
                return;
            }
            mLoadService.PushLoadAction(new UILoadAction(this.UILoadHandler));
            // 每当有ListItem变化时，往加载队列中添加一个加载事件
        }

        // 改变ListItem的绑定对象，触发事件的Handler
        public void UILoadHandler(RoutedEventHandler loadedEventHandler)
        {
            ListBoxItem item = new ListBoxItem();
            // The handler is attached before the item becomes Content, so it is already subscribed
            // when the item's Loaded event can fire.
            item.Loaded += loadedEventHandler;
            this.Content = item;
        }
    }
}
