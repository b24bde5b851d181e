/*
 * Android renderer for SelectableEntry that makes the native text field select all its text
 * whenever it gains focus.
 */
using Android.Content;
using Android.Graphics;

using Android.Graphics.Drawables;
using APointF = Android.Graphics.PointF;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Android.Widget;

[assembly: ExportRenderer(typeof(DorviRen.Resources.CustomRenderers.SelectableEntry), typeof(DorviRen.Droid.CustomRenderers.SelectableEntryRenderer))]
namespace DorviRen.Droid.CustomRenderers
{
    class SelectableEntryRenderer : EntryRenderer
    {
        public SelectableEntryRenderer(Context context) : base(context)
        {

        }

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);
            // The setting is applied only on first attachment, when no previous element existed; a
            // null Control is skipped.
            if (e.OldElement == null)
            {
                Control?.SetSelectAllOnFocus(true);
            }
        }
    }
}
