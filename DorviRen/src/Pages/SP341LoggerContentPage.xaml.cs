/*
 * Shows a compiled XAML page bound to the locator's SP341ReadingVM view model.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorviRen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SP341LoggerContentPage : BaseContentPage
    {
        public SP341LoggerContentPage()
        {
            InitializeComponent();

            // Bindings declared in the XAML resolve against this object.
            BindingContext = App.VMLocator.SP341ReadingVM;

        }

    }
}
