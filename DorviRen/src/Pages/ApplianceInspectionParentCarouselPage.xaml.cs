/*
 * Sets up a carousel page that binds to the shared appliance inspection view model, then gives
 * that view model a reference to this page and asks it to initialise the carousel views.
 */
using Acr.UserDialogs;
using DorviRen.Pages;
using DorviRen.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorviRen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ApplianceInspectionParentCarouselPage : BaseCarouselPage
    {
        public ApplianceInspectionParentCarouselPage()
        {
            InitializeComponent();
            this.BindingContext = App.VMLocator.ApplianceInspectionVM;
            // This reference is assigned before InitialiseCarouselViews is called on the same view
            // model.
            App.VMLocator.ApplianceInspectionVM.carouselPages = this;
            App.VMLocator.ApplianceInspectionVM.InitialiseCarouselViews();
        }
    }
}
