/*
 * Builds a XAML-compiled page whose bindings read from the view model App.VMLocator exposes as
 * SP670ReadingVM.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using DorviRen.Pages;

namespace DorviRen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SP670LivePressureContentPage : BaseContentPage
    {
        public SP670LivePressureContentPage()
        {
            InitializeComponent ();
            // Bindings in this page's XAML, and children without their own context, resolve
            // against this object.
            this.BindingContext = App.VMLocator.SP670ReadingVM;
        }
    }
}
