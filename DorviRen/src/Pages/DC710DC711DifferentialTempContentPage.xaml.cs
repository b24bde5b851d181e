/*
 * Xamarin.Forms page that, on construction, loads its compiled XAML layout and binds it to the
 * DC710DC711ReadingVM view model from App.VMLocator.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DorviRen.Resources.CustomRenderers;
using DorviRen.Resources;
using DorviRen.Resources.Enums;

namespace DorviRen.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DC710DC711DifferentialTempContentPage : BaseContentPage
	{
		public DC710DC711DifferentialTempContentPage() => InitializeBinding();

        void InitializeBinding()
        {
            InitializeComponent();
            // Elements declared in the XAML inherit this binding context, so their bindings
            // resolve against this view model.
            BindingContext = App.VMLocator.DC710DC711ReadingVM;
        }
    }
}
