/*
 * Android renderer for OBDELIAEmptyEditor that strips the native editor's background once the
 * control exists, leaving only the text.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(DorviRen.Resources.CustomRenderers.OBDELIAEmptyEditor), typeof(DorviRen.Droid.CustomRenderers.OBDELIAEmptyEditorRenderer))]
namespace DorviRen.Droid.CustomRenderers
{
    public class OBDELIAEmptyEditorRenderer : EditorRenderer
    {
        public OBDELIAEmptyEditorRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Editor> e)
        {
            base.OnElementChanged(e);

            if (Control != null)
            {
                GradientDrawable _gradientBackground = new GradientDrawable();
                // A transparent GradientDrawable replaces the default background, so no underline
                // or box is drawn. The text colour is applied only when the element sets a
                // non-default one.
                _gradientBackground.SetColor((int)Android.Graphics.Color.Transparent);
                Control.SetBackground(_gradientBackground);
                if (!Element.TextColor.IsDefault)
                    Control.SetTextColor(Element.TextColor.ToAndroid());
            }
        }

    }
}
