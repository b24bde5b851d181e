/*
 * Builds a XAML-compiled page and binds it to a view model from the application's locator.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace DorviRen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AmbientAirContentPage : BaseContentPage
    {
        public AmbientAirContentPage()
        {
            InitializeComponent();
            // Set after InitializeComponent, so the XAML bindings resolve against this view model.
            this.BindingContext = App.VMLocator.AmbientAirPageVM;
        }
    }
}
