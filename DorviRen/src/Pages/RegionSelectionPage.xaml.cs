/*
 * Builds the region selection page from compiled XAML, then binds it to the locator's region
 * selection view model.
 */
using DorviRen.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorviRen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RegionSelectionPage : BaseContentPage
    {
        public RegionSelectionPage()
        {
            InitializeComponent();
            BindingContext = App.VMLocator.RegionSelectionVM;
        }
    }
}
