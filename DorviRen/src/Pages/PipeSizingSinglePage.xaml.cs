/*
 * Builds the page's compiled XAML layout, then binds it to the pipe sizing view model taken from
 * App.VMLocator.
 */
using DorviRen.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace DorviRen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PipeSizingSinglePage : BaseContentPage
    {

        public PipeSizingSinglePage()
        {
            InitializeComponent();
            // Bindings declared in the XAML read their values from this object.
            BindingContext = App.VMLocator.PipeSizingPageVM;
        }
    }
}
