// Stand-in of the Coding4Fun.Phone.Controls library: RoundButton, ProgressOverlay (a visible flag) and
// AboutPrompt, which shows its title and body until the person dismisses it, then raises Completed.
using System;
using System.Windows;
using System.Windows.Controls;

namespace Coding4Fun.Phone.Controls
{
    public enum PopUpResult { Ok, Cancelled, UserDismissed, NoResponse }

    public class PopUpEventArgs<T, TPopUpResult> : EventArgs
    {
        public TPopUpResult PopUpResult { get; set; }
    }

    public class RoundButton : Button { }

    public class ProgressOverlay : ContentControl
    {
        internal bool IsShown;
        public void Show() { IsShown = true; }
        public void Hide() { IsShown = false; }
    }

    public class AboutPrompt
    {
        public string Title { get; set; }
        public object Body { get; set; }
        public event EventHandler<PopUpEventArgs<object, PopUpResult>> Completed;

        public void Show() { global::Phone.Device.Prompt = this; }

        internal void Dismiss()
        {
            global::Phone.Device.Prompt = null;
            if (Completed != null) Completed(this, new PopUpEventArgs<object, PopUpResult> { PopUpResult = PopUpResult.Ok });
        }
    }
}
