/*
 * Binds the page to the shared SP555 reading view model and keeps the square and circle frames'
 * highlight in step with the duct geometry segmented control, so that one frame is marked at a
 * time after each change.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DorviRen.Utilities;
using Acr.UserDialogs;

namespace DorviRen.Pages {
    public partial class SP555MultiAverageContentPage : BaseContentPage {
        public SP555MultiAverageContentPage() {
            InitializeComponent();

            BindingContext = App.VMLocator.SP555ReadingVM;

            // By default, square is Enabled.
            frameSqaure.BorderColor     = Color.Blue;
            // Only the square frame is set here; the circle frame keeps its XAML colors until the
            // first geometry change.
            frameSqaure.BackgroundColor = Color.LightBlue;
        }

        void OnDuctGeometryValueChanged(object sender,Plugin.Segmented.Event.ValueChangedEventArgs e) {
            // An index other than 0 or 1 matches no case and leaves both frames as they were.
            switch (e.NewValue) {
            case 0:
                // Square
                frameSqaure.BorderColor     = Color.Blue;
                frameSqaure.BackgroundColor = Color.LightBlue;

                // Clearing the other frame keeps a single shape highlighted.
                frameCircle.BorderColor     = Color.Transparent;
                frameCircle.BackgroundColor = Color.Transparent;
                break;

            case 1:
                frameSqaure.BorderColor     = Color.Transparent;
                frameSqaure.BackgroundColor = Color.Transparent;

                // Circle
                frameCircle.BorderColor     = Color.Blue;
                frameCircle.BackgroundColor = Color.LightBlue;
                break;
            }
        }

        void OnDuctFlowValueChanged(object sender,Plugin.Segmented.Event.ValueChangedEventArgs e) {
        }
    }
}
