/*
 * Builds the page from its compiled XAML layout, then points its data bindings at the view model
 * from App.VMLocator.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorviRen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BackupRestoreGoogleDrivePage : BaseContentPage
    {
        public BackupRestoreGoogleDrivePage()
        {
            InitializeComponent();
            BindingContext = App.VMLocator.BackupRestoreVM;
        }
    }
}
