using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using DorviRen.Resources.CustomRenderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(DorviRen.Resources.CustomRenderers.OBDELIALabel), typeof(DorviRen.Droid.CustomRenderers.OBDELIALabelRenderer))]
namespace DorviRen.Droid.CustomRenderers
{
    /// <summary>
    /// Keeps a OBDELIALabel on one line and searches for the font size that fits the view's width.
    /// </summary>
    public class OBDELIALabelRenderer : LabelRenderer
    {
        /// <summary>
        /// The full alphabet is measured for height, so glyph height is judged the same whatever
        /// the label's own text is.
        /// </summary>
        const string textMeasure = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz";
        /// <summary>
        /// Pixel tolerance used both as the loop's stopping gap and as the margin below full width
        /// that counts as a fit.
        /// </summary>
        const float threshold = 0.5f;

        static float ConvertSpToPixels(float sp, Context context)
        {
            // With the Px unit, ApplyDimension returns the value as given, so callers get their
            // input back.
            return TypedValue.ApplyDimension(ComplexUnitType.Px, sp, context.Resources.DisplayMetrics);
        }

        static float ConvertDipToPixels(float dip, Context context)
        {
            return TypedValue.ApplyDimension(ComplexUnitType.Dip, dip, context.Resources.DisplayMetrics);
        }

        static float ConvertPixelsToDip(float px, Context context)
        {
            var dpi = context.Resources.DisplayMetrics.Density;
            // Divides by density; e.g. 30 pixels at density 3 gives 10.
            return px / dpi;
        }

        public OBDELIALabelRenderer(Context context) : base(context) { }

        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            base.OnElementChanged(e);

            if (e.NewElement != null)
            {
                if (Control == null) return;
                // Each new element subscribes to LayoutChange; the unsubscribe below runs only
                // when the element is removed.
                Control.LayoutChange += TextView_LayoutChange;
            }
            else if (e.OldElement != null)
            {
                if (Control == null) return;
                Control.LayoutChange -= TextView_LayoutChange;
            }

            var l = Element as OBDELIALabel;
            if (Control != null && l != null)
            {
                // Sets Lines on the element to 1, then mirrors that count on the native view.
                l.Lines = 1;
                Control.SetSingleLine(true);
                Control.SetLines(l.Lines);
            }
        }

        void TextView_LayoutChange(object sender, Android.Views.View.LayoutChangeEventArgs e)
        {
            var textView = sender as global::Android.Widget.TextView;
            if (textView == null) return;

            // Nothing can be measured before the view has a size.
            if (textView.Width <= 0 || textView.Height <= 0) return;
            int h = 0;
            float width = 0;

            OBDELIALabel label = (OBDELIALabel)Element;
            if (label == null) return;

            // Restarts from the element's FontSize. The end of this method overwrites FontSize
            // with the last fitted size, so each search begins from the previous result.
            textView.SetTextSize(ComplexUnitType.Dip, (float)label.FontSize);

            float highSize = ConvertSpToPixels(textView.TextSize, textView.Context);
            float lowSize = 1f;
            float midSize = 0f;

            // Measuring with a copy means trying sizes never changes the view's own paint.
            Paint textViewPaint = new Paint(textView.Paint);
            Android.Graphics.Rect bounds = new Android.Graphics.Rect();

            textViewPaint.TextSize = highSize;
            width = textViewPaint.MeasureText(textView.Text);
            // bounds is still empty here, so h is 0 and only the width decides the first check.
            h = bounds.Height();

            if (width > textView.Width - threshold && width < textView.Width && h < textView.Height)
            {
                return;
            }

            while ((highSize - lowSize) > threshold)
            {
                if (width >= textView.Width || h >= textView.Height)
                {
                    // When the text is too big, try the middle of the range; e.g. high 40 and low
                    // 1 try 20.5, then move high or low to it.
                    midSize = (highSize + lowSize) / 2;

                    textViewPaint.TextSize = midSize;
                    textViewPaint.GetTextBounds(textMeasure, 0, textMeasure.Length, bounds);
                    width = textViewPaint.MeasureText(textView.Text);
                    h = bounds.Height();
                    if (width >= textView.Width || h >= textView.Height)
                    {
                        highSize = midSize;
                    }
                    else
                    {
                        lowSize = midSize;
                    }
                }
                else if ((width < textView.Width - threshold) && h < textView.Height)
                {
                    // When the text fits with room to spare, try a size above high; e.g. high 40
                    // and low 1 try 60.5. If that fits, low becomes 60.5, the gap turns negative
                    // and the loop ends.
                    midSize = highSize + (highSize + lowSize) / 2;

                    textViewPaint.TextSize = midSize;
                    textViewPaint.GetTextBounds(textMeasure, 0, textMeasure.Length, bounds);
                    width = textViewPaint.MeasureText(textView.Text);
                    h = bounds.Height();
                    if (width >= textView.Width || h >= textView.Height)
                    {
                        highSize = midSize;
                    }
                    else
                    {
                        lowSize = midSize;
                    }
                }
                else
                {
                    // Fits within half a pixel of the width: keep the size just tried.
                    lowSize = textViewPaint.TextSize;
                    break;
                }
            }

            // lowSize ends as the largest size that fitted, in pixels.
            textView.SetTextSize(ComplexUnitType.Px, lowSize);
            // Stored back in dips; e.g. 42 pixels at density 2 sets FontSize to 21.
            label.FontSize = ConvertPixelsToDip(lowSize, textView.Context);
        }
    }

}
