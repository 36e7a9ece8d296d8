/*
 * Event argument types for ad callbacks: one carries a failure Message, the other a
 * CustomNativeTemplateAd.
 */
using System;
namespace GoogleMobileAds.Api
{
    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message
        {
            get;
            set;
        }
    }
    public class CustomNativeEventArgs : EventArgs
    {
        public CustomNativeTemplateAd nativeAd
        {
            get;
            set;
        }
    }
}
