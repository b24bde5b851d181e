/*
 * Shows a compiled XAML page whose bindings draw their data from App.VMLocator.SP700ReadingVM.
 */
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorviRen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SP700LoggerContentPage : BaseContentPage
    {
        public SP700LoggerContentPage()
        {
            InitializeComponent();
            // Child elements from the XAML inherit this binding context unless they set their own.
            BindingContext = App.VMLocator.SP700ReadingVM;
        }
    }
}
