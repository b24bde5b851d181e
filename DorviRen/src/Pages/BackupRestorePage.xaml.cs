/*
 * Loads the page's compiled XAML, then binds it to the shared locator's BackupRestoreVM view
 * model.
 */
using DorviRen.Converters;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorviRen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BackupRestorePage : BaseContentPage
    {
        public BackupRestorePage()
        {
            InitializeComponent();
            // XAML bindings resolve against this view model, so it replaces any context the markup
            // set.
            this.BindingContext = App.VMLocator.BackupRestoreVM;
        }
    }
}
