/*
 * Binds the page to the shared sign-off job reports view model and passes each search text change
 * to it to refilter the report list.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorviRen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SignOffJobReportsPage : BaseContentPage
    {
        public SignOffJobReportsPage()
		{
			InitializeComponent ();
            BindingContext = App.VMLocator.SignOffJobReportsVM;
        }

        void searchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The cast throws if this handler is attached to anything but a SearchBar.
            var searchBar = (SearchBar)sender;
            App.VMLocator.SignOffJobReportsVM.UpdateDisplayReportList(searchBar.Text);
        }
    }
}
