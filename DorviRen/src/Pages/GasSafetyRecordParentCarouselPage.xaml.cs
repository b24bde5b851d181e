/*
 * Sets up a carousel page that binds to the gas safety record view model held by the app's
 * locator, and lets that view model fill in its pages.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.Xaml;

namespace DorviRen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GasSafetyRecordParentCarouselPage : BaseCarouselPage
    {
        public GasSafetyRecordParentCarouselPage()
        {
            InitializeComponent();
            BindingContext = App.VMLocator.GasSafetyRecordVM;
            // This is assigned before InitialiseCarouselPages runs, so the view model already
            // holds a reference to this page during that call.
            App.VMLocator.GasSafetyRecordVM.carouselPages = this;
            App.VMLocator.GasSafetyRecordVM.InitialiseCarouselPages();
        }

    }
}
