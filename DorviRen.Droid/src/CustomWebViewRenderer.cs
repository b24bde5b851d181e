/*
 * Android renderer for CustomWebView whose only change is touch handling.
 */
using Android.Content;
using Android.Graphics;
using Android.Views;
using DorviRen.Droid.CustomRenderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(DorviRen.Resources.CustomRenderers.CustomWebView), typeof(DorviRen.Droid.CustomRenderers.CustomWebViewRenderer))]
namespace DorviRen.Droid.CustomRenderers
{
    public class CustomWebViewRenderer : WebViewRenderer 
    {
        public CustomWebViewRenderer(Context context) : base(context) 
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.WebView> e) 
        {
            base.OnElementChanged(e);
        }

        public override bool DispatchTouchEvent(MotionEvent e) 
        {
            // Asking the parent not to intercept on every event keeps an enclosing scroll
            // container from taking over drags, so the web view handles them itself.
            Parent.RequestDisallowInterceptTouchEvent(true);
            return base.DispatchTouchEvent(e);
        }
    }
}
