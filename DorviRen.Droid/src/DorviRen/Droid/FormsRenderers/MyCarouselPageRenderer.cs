using Android.Content;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace DorviRen.Droid.FormsRenderers
{
    /// <summary>
    /// The app's own carousel page renderer, the base its named renderers derive from; it renders as the stock
    /// CarouselPageRenderer.
    /// </summary>
    public class MyCarouselPageRenderer : CarouselPageRenderer
    {
        #region Constructors
        public MyCarouselPageRenderer(Context context) : base(context)
        {
        }
        #endregion

        #region Protected Methods
        protected override void OnElementChanged(ElementChangedEventArgs<CarouselPage> e)
        {
            base.OnElementChanged(e);
        }
        #endregion
    }
}
