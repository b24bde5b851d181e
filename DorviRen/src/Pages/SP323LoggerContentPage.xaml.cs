/*
 * Displays a compiled XAML page whose bindings read from the SP323ReadingVM that App.VMLocator
 * supplies.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorviRen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SP323LoggerContentPage : BaseContentPage
    {
        public SP323LoggerContentPage()
        {
            InitializeComponent();
            BindingContext = App.VMLocator.SP323ReadingVM; 
        }
    }
}
