/*
 * Builds the page's XAML-defined controls, then binds them to a view model taken from the app-wide
 * locator.
 */
using DorviRen.Resources.CustomRenderers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorviRen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RefrigerationSuperheatSubcoolingContentPage : BaseContentPage
    {
        public RefrigerationSuperheatSubcoolingContentPage()
        {
            InitializeComponent();

            // Every XAML binding on this page resolves against this view model.
            BindingContext = App.VMLocator.RefrigerationCoolAndHeatPageVM;  
        }
    }
}
