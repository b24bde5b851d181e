/*
 * Binds the report-selection page to the shared report view model and refilters that model's
 * displayed report list each time the search bar text changes.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DorviRen.Models;

namespace DorviRen.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SelectReportPage : BaseContentPage
    {
		public SelectReportPage()
		{
			InitializeComponent();

			// Set the view model
			this.BindingContext = App.VMLocator.SelectReportVM;
		}

		void searchBar_TextChanged(System.Object sender, Xamarin.Forms.TextChangedEventArgs e)
		{
			// Assumes the handler is attached only to a SearchBar, because the cast throws for any
			// other sender.
			var cntrl = (SearchBar)sender;
            App.VMLocator.SelectReportVM.UpdateDisplayReportList(cntrl.Text);
		}
	}
}
