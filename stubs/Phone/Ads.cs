// Stand-in of the MSN ad SDK (Com.MSN.Ads.WindowsPhone7.SDK.View): the ad service can't be had, so
// LoadAd raises AdFailedEvent with a no-ad code and nothing shows.
using System;
using System.Windows;
using Microsoft.Phone.Controls;

namespace Com.MSN.Ads.WindowsPhone7.SDK.View
{
    public enum ErrorCode { NoAd, NetworkError, InvalidPublisherId }

    public delegate void AdReveiceHandler(AdControl adControl);
    public delegate void AdFailedHandler(ErrorCode errorCode, AdControl adControl);
    public delegate void LeaveApplicationHandler(AdControl adControl);
    public delegate void PresentScreenHandler(AdControl adControl);
    public delegate void DismissScreenHandler(AdControl adControl);

    public class AdControl : FrameworkElement
    {
        public AdControl(PhoneApplicationPage page) { }

        public event AdReveiceHandler AdReveiceEvent;
        public event AdFailedHandler AdFailedEvent;
        public event LeaveApplicationHandler LeaveApplicationEvent;
        public event PresentScreenHandler PresentScreenEvent;
        public event DismissScreenHandler DismissScreenEvent;

        public void InitAd(Thickness margin, string publisherId)
        {
            Margin = margin;
        }

        public void LoadAd()
        {
            // The failure is raised at once, inside LoadAd, and no ad is ever received in this
            // stub; the SDK's control instead requests an ad from the ad service over the network.
            if (AdFailedEvent != null) AdFailedEvent(ErrorCode.NoAd, this);
        }
    }
}
