/*
 * Xamarin.Forms page that builds its compiled XAML layout and binds it to the locator's
 * SP597ReadingVM view model.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorviRen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [XamlFilePath("Pages\\SP597 Pages\\SP597LoggerContentPage.xaml")]
    public partial class SP597LoggerContentPage : BaseContentPage
    {
        public SP597LoggerContentPage()
        {
            InitializeComponent();

            // Assigned after InitializeComponent, once the XAML elements exist to inherit this
            // binding context.
            BindingContext = App.VMLocator.SP597ReadingVM;
        }

    }
}
