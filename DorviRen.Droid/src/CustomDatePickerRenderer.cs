/*
 * Android renderer for CustomDatePicker. Once the native control exists, it maps the element's
 * HorizontalTextAlignment to the text view's gravity. Center and End also append four spaces to
 * the shown date text; Start only sets left gravity.
 */
using DorviRen.Resources.CustomRenderers;
using Android.Content;
using Android.Views;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(DorviRen.Resources.CustomRenderers.CustomDatePicker), typeof(DorviRen.Droid.CustomRenderers.CustomDatePickerRenderer))]
namespace DorviRen.Droid.CustomRenderers
{
    class CustomDatePickerRenderer : DatePickerRenderer
    {
        CustomDatePicker element;

        public CustomDatePickerRenderer(Context context) : base(context)
        { }

        protected override void OnElementChanged(ElementChangedEventArgs<DatePicker> e)
        {
            base.OnElementChanged(e);

            // The cast holds because the export attribute binds this renderer only to
            // CustomDatePicker.
            element = (CustomDatePicker)this.Element;
            if (this.Control != null && this.Element != null)
            {
                if (element.HorizontalTextAlignment == Xamarin.Forms.TextAlignment.Center)
                {
                    Control.Gravity = GravityFlags.Center;
                    // The four trailing spaces count as text, so the visible date sits slightly
                    // left of the true centre or right edge.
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
            }
        }
    }
}
