/*
 * Shows the pipe sizing report using the shared view model from the app locator, rebuilding two
 * flowchart containers each time the page appears and keeping two scroll views at the same
 * vertical offset.
 */
using Acr.UserDialogs;
using DorviRen.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorviRen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PipeSizingReportPage : BaseContentPage
    {
        public PipeSizingReportPage()
        {
            InitializeComponent();
            BindingContext = App.VMLocator.PipeSizingPageVM;
        }

        #region Override Function
        protected override void OnAppearing()
        {
            PipeSizingPageViewModel pipeSizingPage = App.VMLocator.PipeSizingPageVM;
            base.OnAppearing();
            // Both containers are emptied before the view model fills them again, so repeated
            // appearances do not stack duplicate content.
            flowchart.Children.Clear();
            flowchartResult.Children.Clear();
            pipeSizingPage.CompletePageInitialize(flowchart, flowchartResult);
            UserDialogs.Instance.HideLoading();
        }
        #endregion

        #region Event
        private void Scrollchart(object sender, ScrolledEventArgs e)
        {
            // Scrolling only when the offsets differ keeps the two mirroring handlers from
            // re-issuing the same scroll back and forth.
            if (sc_result.ScrollY != e.ScrollY)
            {
                sc_result.ScrollToAsync(0, e.ScrollY, false);
            }
        }

        private void Scrollresult(object sender, ScrolledEventArgs e)
        {
            if (sc_chart.ScrollY != e.ScrollY)
            {
                sc_chart.ScrollToAsync(0, e.ScrollY, false);
            }
        }
        #endregion
    }
}
