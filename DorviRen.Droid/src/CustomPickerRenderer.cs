/*
 * Android renderer for CustomPicker that styles the native picker once the element is attached:
 * bold typeface, font size, gravity from HorizontalTextAlignment and, when Image names a drawable,
 * a new background. AddPickerStyles builds that background by stacking a gray stroked border under
 * a bitmap. GetDrawable loads that bitmap by resource name, scales it and pins it to the right
 * edge.
 */
using DorviRen.Resources.CustomRenderers;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android.AppCompat;
using AndroidX.Core.Content;

[assembly: ExportRenderer(typeof(DorviRen.Resources.CustomRenderers.CustomPicker), typeof(DorviRen.Droid.CustomRenderers.CustomPickerRenderer))]
namespace DorviRen.Droid.CustomRenderers
{
    class CustomPickerRenderer : PickerRenderer
    {
        CustomPicker element;

        public CustomPickerRenderer(Context context) : base(context)
        { }

        protected override void OnElementChanged(Xamarin.Forms.Platform.Android.ElementChangedEventArgs<Picker> e)
        {
            base.OnElementChanged(e);

            element = (CustomPicker)this.Element;
            if (this.Control != null && this.Element != null)
            {
                // set the font          
                if (element.FontAttributes == FontAttributes.Bold)
                {
                    // Only Bold changes the typeface; any other value leaves the control's current
                    // typeface in place.
                    Control.Typeface = Typeface.DefaultBold;
                }
                Control.TextSize = (float)element.FontSize;

                if (element.HorizontalTextAlignment == Xamarin.Forms.TextAlignment.Center)
                {
                    Control.Gravity = GravityFlags.Center;
                    // Four trailing spaces count as text and move the visible characters left of
                    // the centre or right edge; Start adds none.
                    this.Control.Text = (this.Control.Text + "    ");
                }
                else if (element.HorizontalTextAlignment == Xamarin.Forms.TextAlignment.End)
                {
                    Control.Gravity = GravityFlags.Right;
                    this.Control.Text = (this.Control.Text + "    ");
                }
                else if (element.HorizontalTextAlignment == Xamarin.Forms.TextAlignment.Start)
                {
                    Control.Gravity = GravityFlags.Left;
                }

                if (!string.IsNullOrEmpty(element.Image))
                {
                    // This replaces the control's whole background rather than adding to it, and
                    // happens only when Image is non-empty.
                    Control.Background = AddPickerStyles(element.Image);
                }
            }
        }

        public LayerDrawable AddPickerStyles(string imagePath)
        {
            var border = new ShapeDrawable();
            border.Paint.Color = Android.Graphics.Color.Gray;
            border.SetPadding(5, 5, 5, 5);
            border.Paint.SetStyle(Paint.Style.Stroke);

            var image = GetDrawable(imagePath);

            // Later layers draw on top, so the image sits over the border.
            var layers = new Drawable[] { border, image };
            var layerDrawable = new LayerDrawable(layers);

            layerDrawable.SetLayerInset(0, 0, 0, 0, 0);

            return layerDrawable;
        }

        BitmapDrawable GetDrawable(string imagePath)
        {
            // The name is resolved against drawable resources in the app's own package, and
            // GetIdentifier returns 0 when no match exists. The resource must be a bitmap for the
            // cast on the next line to hold.
            int resID = Resources.GetIdentifier(imagePath, "drawable", Context.PackageName);
            Android.Graphics.Bitmap bit_map = ((BitmapDrawable)ContextCompat.GetDrawable(Context, resID)).Bitmap;
            // Scales to a fixed 50 by 50 pixels with filtering, ignoring the source aspect ratio;
            // e.g. a 100 by 40 image is stretched to a square.
            var bitmapDrawable = new BitmapDrawable(Resources, Bitmap.CreateScaledBitmap(bit_map, 50, 50, true));
            bitmapDrawable.Gravity = GravityFlags.Right;
            return bitmapDrawable;
        }
    }
}
