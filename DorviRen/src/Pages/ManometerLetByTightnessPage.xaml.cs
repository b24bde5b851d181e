using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DorviRen.ViewModels;
using DorviRen.Resources.CustomRenderers;

namespace DorviRen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ManometerLetByTightnessContentPage : BaseContentPage
    {
        public ManometerLetByTightnessContentPage()
        {
            InitializeComponent();
            // The test's start and report commands resolve against the manometer view model.
            BindingContext = App.VMLocator.ManometerReadingVM;
        }
    }
}
