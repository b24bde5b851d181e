/*
 * A page that shows one fixed label in a stack layout and has no other logic.
 */
using Xamarin.Forms;

namespace DorviRen
{
    public class BackupServicesSelectionPage : ContentPage
    {
        public BackupServicesSelectionPage()
        {
            Content = new StackLayout
            {
                Children = {
                    new Label { Text = "Hello ContentPage" }
                }
            };
        }
    }
}
