/*
 * Binds OBDELIACarouselPageRenderer to every Xamarin.Forms CarouselPage, so carousels render
 * through MyCarouselPageRenderer. The override here only calls the base.
 */
using DorviRen.Droid.FormsRenderers;
using Android.Content;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(Xamarin.Forms.CarouselPage), typeof(DorviRen.Droid.CustomRenderers.OBDELIACarouselPageRenderer))]
namespace DorviRen.Droid.CustomRenderers
{
    public class OBDELIACarouselPageRenderer : MyCarouselPageRenderer
    {

        public OBDELIACarouselPageRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<CarouselPage> e)
        {
            base.OnElementChanged(e);
        }
    }
}
