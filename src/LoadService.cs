/*
 * Runs UI load actions one at a time, in push order. Each action is called on the root frame's
 * dispatcher with a shared Loaded handler. When an element raises Loaded through that handler, its
 * action leaves the queue and the next one starts. An empty queue raises LoadedComplete with a
 * null sender and null arguments.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;

namespace ZenriVik
{
    public class LoadService
    {
        /// <summary>
        /// Only its Dispatcher is used, to run each action on the UI thread.
        /// </summary>
        private UIElement mEle
        {
            get
            {
                return Application.Current.RootVisual as PhoneApplicationFrame;
            }
        }

        public LoadService()
        {
            // One delegate is reused for every action, so the instance an action attaches is the
            // same one item_Loaded removes.
            itemLoaded = new RoutedEventHandler(item_Loaded);
        }

        private List<UILoadAction> LoadItems = new List<UILoadAction>();
        private object LoadArrayLock = new object();
        private RoutedEventHandler itemLoaded;

        public event RoutedEventHandler LoadedComplete;

        public void PushLoadAction(UILoadAction loadAction)
        {
            if (null == loadAction) return;
            lock (LoadArrayLock)
            {
                LoadItems.Add(loadAction);
                // Only the push that finds the queue empty starts the chain. For example, pushing
                // A then B calls PopLoadAction for A only, and B runs after A's element loads.
                if (LoadItems.Count > 1) return;
            }
            PopLoadAction();
        }

        private void PopLoadAction()
        {
            if (LoadItems.Count <= 0)
            {
                if (null != LoadedComplete)
                {
                    LoadedComplete(null, null);
                }
                return;
            }
            mEle.Dispatcher.BeginInvoke(() =>
            {
                lock (LoadArrayLock)
                {
                    if (LoadItems.Count <= 0)
                    {
                        if (null != LoadedComplete)
                        {
                            LoadedComplete(null, null);
                        }
                        return;
                    }
                    // The action stays at the head of the queue while it runs, so a push meanwhile
                    // waits for it; item_Loaded removes it. If it throws, it stays there.
                    UILoadAction loadAction = LoadItems[0];
                    loadAction(itemLoaded);
                }
            });
        }

        private void item_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded comes again whenever the item rejoins the tree; only the first ends its action.
            ((FrameworkElement)sender).Loaded -= itemLoaded;
            lock (LoadArrayLock)
            {
                LoadItems.RemoveAt(0);
            }
            PopLoadAction();
        }
    }
}
