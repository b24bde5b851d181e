/*
 * Android renderer for RoundedBoxView that draws the box itself. It draws a filled rounded
 * rectangle in Color, then an outline in Stroke over the same rectangle, both with CornerRadius.
 */
using Android.Content;
using Android.Graphics;
using DorviRen.Resources.CustomRenderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(RoundedBoxView), typeof(DorviRen.Droid.CustomRenderers.RoundedBoxViewRenderer))]
namespace DorviRen.Droid.CustomRenderers 
{
    public class RoundedBoxViewRenderer : BoxRenderer
    {
        public RoundedBoxViewRenderer(Context context) : base(context)
        {
        }

        public override void Draw(Canvas canvas)
        {
            RoundedBoxView boxView = (RoundedBoxView)Element;
            
            Android.Graphics.Rect rect = new Android.Graphics.Rect();
            GetDrawingRect(rect);

            // Insetting by the full thickness keeps the centred stroke inside the view; e.g.
            // thickness 4 moves each side in 4, and the stroke reaches 2 beyond that edge.
            rect.Inset((int)boxView.StrokeThickness, (int)boxView.StrokeThickness);

            Paint paint = new Paint
            {
                Color = boxView.Color.ToAndroid(),
                AntiAlias = true
            };

            canvas.DrawRoundRect(new RectF(rect), (float)boxView.CornerRadius, (float)boxView.CornerRadius, paint);

            paint.Color = boxView.Stroke.ToAndroid();
            paint.StrokeWidth = (float)boxView.StrokeThickness;
            paint.SetStyle(Android.Graphics.Paint.Style.Stroke);

            canvas.DrawRoundRect(new RectF(rect), (float)boxView.CornerRadius, (float)boxView.CornerRadius, paint);
        }
    }
}
