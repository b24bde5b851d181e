/*
 * Page that shows closed job reports from the shared view model and, on each search bar edit,
 * passes the current text to that view model to update the displayed list.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorviRen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ViewClosedJobReportsPage : BaseContentPage
    {
        public ViewClosedJobReportsPage()
        {
            InitializeComponent();
            // The handler below calls this same locator instance, so filtering changes the list
            // this page is bound to.
            BindingContext = App.VMLocator.ViewClosedJobReportsVM;
        }

        private void searchBar_TextChanged(System.Object sender, Xamarin.Forms.TextChangedEventArgs e)
        {
            // The cast throws if this handler is attached to anything other than a SearchBar.
            SearchBar searchBar = (SearchBar)sender;
            App.VMLocator.ViewClosedJobReportsVM.UpdateDisplayReportList(searchBar.Text);
        }
    }
}
