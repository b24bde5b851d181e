using Android.Content;
using DorviRen.Droid.CustomRenderers;
using DorviRen.Resources.CustomRenderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace DorviRen.Droid.CustomRenderers
{
    /// <summary>
    /// Adds nothing to the stock ButtonRenderer.
    /// </summary>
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
