/*
 * Opens each listed page the way the app does and checks that it is wired to the view model held
 * by ViewModelLocator. Pages with a navigation key are opened through App.nav on a freshly started
 * app; the others are built by their parameterless constructor through reflection. Each page must
 * then use that very view-model instance as its binding context and take its title from a named
 * view-model property. It must also show a named view-model text somewhere in its tree and expose
 * the views its code looks up by x:Name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DorviRen.ViewModels;
using PhoneHost;
using Xamarin.Forms;
using Xunit;

namespace DorviRen.Tests
{
    /// <summary>
    /// The pages that got their XAML or class: each opened as the app opens it, bound to its view model.
    /// </summary>
    public class ViewsTests
    {
        /// <summary>
        /// The views in the page (and in the pages it holds), with the text of labels, spans and buttons.
        /// </summary>
        private static IEnumerable<string> Texts(Element element)
        {
            // A label with formatted text gives one string per span in place of its Text; a button
            // gives its Text, and every other element adds nothing of its own.
            IEnumerable<string> listOwn = element switch
            {
                Label label when label.FormattedText != null => label.FormattedText.Spans.Select(span => span.Text),
                Label label => new[] { label.Text },
                Button button => new[] { button.Text },
                _ => new string[0]
            };
            // LogicalChildren are walked recursively, so texts inside layouts, and in pages held
            // by a tabbed page, are found as well.
            return listOwn.Concat(((IElementController)element).LogicalChildren.SelectMany(Texts));
        }

        /// <summary>
        /// Page; the key it is configured under (else it is made by its constructor, as its view model does); the
        /// ViewModelLocator property of its view model; the view-model texts its title and one of its labels show;
        /// the x:Names its code uses.
        /// </summary>
        [Theory]
        [InlineData("AmbientAirContentPage", null, "AmbientAirPageVM", "sAmbientAirTabHeading", "sCO2MeterTitle", "switchSP1000,switchSP700,switchSP597")]
        [InlineData("CoolAndHeatEnthalpyContentPage", null, "RefrigerationCoolAndHeatPageVM", "sEnthalpyTabHeading", "sEnthalpyTitle", "")]
        [InlineData("GasRateImperialContentPage", null, "GasRatePageVM", "sImperialTabHeading", "sDialTypeLabel", "")]
        [InlineData("GasRateMetricContentPage", null, "GasRatePageVM", "sMetricTabHeading", "sMeasurementTimeLabel", "")]
        [InlineData("GasRateMetricContentPage2", null, "GasRatePageVM", "sMetricTabHeading2", "sMeasurementTimeLabel", "")]
        [InlineData("MultiRoomContentPage", null, "MultiRoomPageVM", "sMultiRoomTabHeading", "sTaptoChange", "")]
        [InlineData("RefrigerationSuperheatSubcoolingContentPage", null, "RefrigerationCoolAndHeatPageVM", "sSuperheatSubcoolingTabHeading", "sSuperheatTitle", "")]
        [InlineData("SP555LiveContentPage", null, "SP555ReadingVM", "sLiveAnemometerTabHeading", "sVolumeFlowTitle", "")]
        [InlineData("SP555MultiAverageContentPage", null, "SP555ReadingVM", "sMultiAverageTabHeading", "sDuctDetailsTitle", "frameSqaure,frameCircle")]
        [InlineData("SP555TimedAverageContentPage", null, "SP555ReadingVM", "sTimedAverageTabHeading", "sDuctDetailsTitle", "")]
        [InlineData("SP565LiveContentPage", null, "SP565ReadingVM", "sLiveAnemometerTabHeading", "sVolumeFlowTitle", "")]
        [InlineData("SP565MultiAverageContentPage", null, "SP565ReadingVM", "sMultiAverageTabHeading", "sDuctDetailsTitle", "")]
        [InlineData("SP565TimedAverageContentPage", null, "SP565ReadingVM", "sTimedAverageTabHeading", "sDuctDetailsTitle", "")]
        [InlineData("ViewGasSafetyRecordPage", "ViewGasSafetyRecordPage", "ViewGasSafetyRecordVM", "sPageTitle", "sGasSafetyRecordTitle", "")]
        [InlineData("AboutPage", "AboutPage", "AboutPageVM", "sPageTitle", "sOBDELIACompanyName", "")]
        [InlineData("ClosedJobsPage", "ClosedJobsPage", "ClosedJobsVM", "sPageTitle", "sInfoTitle", "searchBar")]
        [InlineData("DC710DC711ParentTabbedPage", "DC710DC711ParentTabbedPage", "DC710DC711ReadingVM", "sPageTitle", "sLastCalibrationLabel", "")]
        [InlineData("DC710DC711FGAContentPage", null, "DC710DC711ReadingVM", "sFGATabHeading", "sLastCalibrationLabel", "")]
        public void PageOpensBoundToItsViewModel(string sPage, string sKey, string sViewModel, string sTitle, string sLabel, string sNames)
        {
            // CreateApp starts a fresh phone and brings the app to the landing page, so the
            // locator and navigation exist before any page is made.
            TestPhone.CreateApp();
            Page page;
            if (sKey != null)
            {
                // Navigation is awaited by running the phone until the task completes, within a
                // bound of 2000; GetResult then rethrows any exception the navigation raised.
                System.Threading.Tasks.Task task = App.nav.NavigateToAsync(sKey);
                Assert.True(Phone.RunUntil(() => task.IsCompleted, 2000));
                task.GetAwaiter().GetResult();
                // The opened page is the navigation page's current one.
                page = ((NavigationPage)Phone.App.MainPage).CurrentPage;
                if (sKey == "ViewGasSafetyRecordPage")
                {
                    // The job's report list sends the record to show after opening the page.
                    GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(new GalaSoft.MvvmLight.Messaging.NotificationMessage<GasSafetyRecordModel>(
                        new GasSafetyRecordModel(), "ViewGasSafetyRecordPage-OpenJob"));
                    // The message is sent after navigation, and the phone is pumped so the page
                    // can take the record and set its title.
                    Phone.Pump(20);
                    Assert.False(string.IsNullOrEmpty(page.Title));
                }
            }
            else
            {
                // Without a key, the type is looked up by name in the app's assembly; if no such
                // type exists, GetType returns null and CreateInstance throws.
                page = (Page)Activator.CreateInstance(typeof(App).Assembly.GetType("DorviRen.Pages." + sPage));
            }

            Assert.Equal(sPage, page.GetType().Name);
            // The view model is read by property name from App.VMLocator, and Assert.Same demands
            // the very same instance, not an equal one.
            object viewModel = typeof(ViewModelLocator).GetProperty(sViewModel).GetValue(App.VMLocator);
            Assert.Same(viewModel, page.BindingContext);
            Assert.Equal((string)viewModel.GetType().GetProperty(sTitle).GetValue(viewModel), page.Title);
            string sLabelText = (string)viewModel.GetType().GetProperty(sLabel).GetValue(viewModel);
            // An empty text would match any blank label, so it must have content before it is
            // looked for.
            Assert.False(string.IsNullOrEmpty(sLabelText));
            Assert.Contains(sLabelText, Texts(page));
            // An empty sNames splits into nothing, so pages without named views skip the loop;
            // each listed name must resolve to a View.
            foreach (string sName in sNames.Split(',', StringSplitOptions.RemoveEmptyEntries))
            {
                Assert.IsAssignableFrom<View>(page.FindByName(sName));
            }
        }
    }
}
