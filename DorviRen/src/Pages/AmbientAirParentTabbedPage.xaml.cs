/*
 * Builds the tabbed page from XAML, binds it to the shared view model, hands that view model this
 * page, then has it initialise the tabs.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace DorviRen.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AmbientAirParentTabbedPage : BaseTabbedPage
	{
		public AmbientAirParentTabbedPage()
		{
            InitializeComponent();

            BindingContext = App.VMLocator.AmbientAirPageVM;

            App.VMLocator.AmbientAirPageVM.tabbedPages = this;
            
            App.VMLocator.AmbientAirPageVM.InitialiseTabbedPages();
        }
	}
}
