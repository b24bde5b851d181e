/*
 * Compiled XAML page that builds its controls, then binds them to a view model held by the app's
 * locator.
 */
using DorviRen.Models;
using DorviRen.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorviRen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SP1000LoggerContentPage : BaseContentPage
    {
        public SP1000LoggerContentPage()
        {
            InitializeComponent();
            BindingContext = App.VMLocator.SP1000ReadingVM;
        }
    }
}
