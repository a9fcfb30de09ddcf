/*
 * Delegate type for an action that is handed a Loaded event handler.
 */
using System.Windows;

namespace ZenriVik
{
    public delegate void UILoadAction(RoutedEventHandler loadedEventHandler);


}
