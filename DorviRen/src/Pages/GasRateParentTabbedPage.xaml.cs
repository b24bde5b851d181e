/*
 * Builds a tabbed page bound to the shared gas-rate view model, gives that view model a reference
 * back to the page, then has it initialise the tabs.
 */
using Xamarin.Forms;


using System.ComponentModel.Design.Serialization;

using DorviRen.ViewModels;
using DorviRen.Resources.CustomRenderers;

using Xamarin.Forms.Xaml;
using GalaSoft.MvvmLight.Command;

namespace DorviRen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GasRateParentTabbedPage : BaseTabbedPage
	{
		public GasRateParentTabbedPage()
		{
            InitializeComponent();

            this.BindingContext = App.VMLocator.GasRatePageVM;
            App.VMLocator.GasRatePageVM.tabbedPages = this;
            // Called last, once the view model already holds this page.
            App.VMLocator.GasRatePageVM.InitialiseTabbedPages();
		}
	}
}
