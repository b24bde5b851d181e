/*
 * Android renderer for OBDELIANotClickableListButton that, once the native button exists, marks it
 * not focusable.
 */
using Android.Content;
using DorviRen.Resources.CustomRenderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(DorviRen.Resources.CustomRenderers.OBDELIANotClickableListButton), typeof(DorviRen.Droid.CustomRenderers.OBDELIANotClickableListButtonRenderer))]
namespace DorviRen.Droid.CustomRenderers
{
    public class OBDELIANotClickableListButtonRenderer : ButtonRenderer
    {
        public OBDELIANotClickableListButtonRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Button> e)
        {
            base.OnElementChanged(e);
            
            if (Control != null)
            {
                // The native button can no longer take focus; all other behaviour comes from the
                // base ButtonRenderer.
                Control.Focusable = false;
            }
        }
    }
}
