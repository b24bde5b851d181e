/*
 * Builds the compiled XAML page and binds its controls to the view model from
 * App.VMLocator.GasRatePageVM.
 */
using DorviRen.Resources.CustomRenderers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DorviRen.Models;

namespace DorviRen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GasRateImperialContentPage : BaseContentPage
    {
        public GasRateImperialContentPage()
        {
            InitializeComponent();
            // Set after InitializeComponent, once the XAML-declared controls exist.
            BindingContext = App.VMLocator.GasRatePageVM;
        }

    }
}
