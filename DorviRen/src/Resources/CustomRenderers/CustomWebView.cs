using Xamarin.Forms;

namespace DorviRen.Resources.CustomRenderers
{
    /// <summary>
    /// A web view that keeps every touch for itself: on Android (CustomWebViewRenderer) the scroll
    /// views around it do not take its gestures over.
    /// </summary>
    public class CustomWebView : WebView
    {
        #region Constructors

        public CustomWebView()
        {
        }

        #endregion
    }
}
