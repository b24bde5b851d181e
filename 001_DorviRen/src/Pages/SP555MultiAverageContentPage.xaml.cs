using DorviRen.Services.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorviRen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SP555MultiAverageContentPage : BaseContentPage
    {
        public SP555MultiAverageContentPage()
        {
            InitializeComponent();

            // Bindings in this page's XAML resolve against the locator's shared SP555ReadingVM.
            BindingContext = App.VMLocator.SP555ReadingVM;
        }
    }
}
