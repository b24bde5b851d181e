/*
 * Android renderer bound to OBDELIAButton. It adds no behaviour of its own, since its only
 * override calls the base ButtonRenderer and does nothing more.
 */
using Android.Content;
using DorviRen.Droid.CustomRenderers;
using DorviRen.Resources.CustomRenderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(DorviRen.Resources.CustomRenderers.OBDELIAButton), typeof(DorviRen.Droid.CustomRenderers.OBDELIAButtonRenderer))]
namespace DorviRen.Droid.CustomRenderers
{
    public class OBDELIAButtonRenderer : ButtonRenderer
    {
        public OBDELIAButtonRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Button> e)
        {
            base.OnElementChanged(e);
            
        }
    }
}
