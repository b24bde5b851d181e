/*
 * Builds a page from compiled XAML and points all of its bindings at the gas safety record view
 * model, which is read from the app's view-model locator.
 */
using FFImageLoading.Forms;
using DorviRen.Helpers;
using DorviRen.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorviRen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GasSafetyRecordNextSafetyCheckContentPage : BaseContentPage
    {
        public GasSafetyRecordNextSafetyCheckContentPage()
        {
            InitializeComponent();
            this.BindingContext = App.VMLocator.GasSafetyRecordVM;
        }
    }
}
