/*
 * Binds the page to the shared job-selection view model and sends each search bar text change to
 * it to refresh the job list.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using DorviRen.ViewModels;

namespace DorviRen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    
    public partial class SelectJobPage : BaseContentPage
	{
		public SelectJobPage ()
		{
			InitializeComponent ();

            BindingContext = App.VMLocator.SelectJobVM;
		}

        private void searchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The cast throws if this handler is attached to anything other than a SearchBar.
            SearchBar sb = (SearchBar)sender;
            
            App.VMLocator.SelectJobVM.UpdateJobsList(sb.Text);
        }
    }
}
