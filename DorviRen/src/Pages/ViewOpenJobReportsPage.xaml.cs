/*
 * Page that binds to the report view model from App.VMLocator and passes each search bar text
 * change to it so the displayed report list is refiltered.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorviRen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ViewOpenJobReportsPage : BaseContentPage
    {
        public ViewOpenJobReportsPage()
        {
            InitializeComponent();
            BindingContext = App.VMLocator.ViewOpenJobReportsVM;
        }

        void searchBar_TextChanged(System.Object sender, Xamarin.Forms.TextChangedEventArgs e)
        {
            SearchBar searchBar = (SearchBar)sender;
            // Passes the full current text on every change, not just the changed part.
            App.VMLocator.ViewOpenJobReportsVM.UpdateDisplayReportList(searchBar.Text);
        }
    }
}
