/*
 * Checks the app's navigation service, a converter on the units settings page and the alert popup.
 * Every test first builds a fresh app with TestPhone.CreateApp, then drives it either directly
 * through App.nav and the view-model locator or through typed commands run by TestPhone.Run.
 * Navigation tasks are waited on with Await, which pumps the phone's loop instead of blocking it.
 * Popup state is read from PopupNavigation.Instance and from AlertPageVM.bVisible. The navigation
 * tests keep view-model instances from before a pop, so they can show that popping a page makes
 * the locator hand out new ones.
 */
using System.Linq;
using DorviRen.Pages;
using DorviRen.Resources.Enums;
using DorviRen.ViewModels;
using PhoneHost;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xunit;

namespace DorviRen.Tests
{
    /// <summary>
    /// Navigation by page key, the converters of the settings pages, and popups.
    /// </summary>
    public class InfrastructureTests
    {
        /// <summary>
        /// The cast only works once CreateApp has set a NavigationPage as the main page; before
        /// that, or with any other root, it throws.
        /// </summary>
        private static NavigationPage Root => (NavigationPage)Phone.App.MainPage;

        /// <summary>
        /// Runs the phone loop until the task completes, failing on the 2000 limit instead of
        /// hanging; GetResult then rethrows any exception the task ended with, so a failed
        /// navigation fails the test.
        /// </summary>
        private static void Await(System.Threading.Tasks.Task task)
        {
            Assert.True(Phone.RunUntil(() => task.IsCompleted, 2000));
            task.GetAwaiter().GetResult();
        }

        [Fact]
        public void PageOpenedByItsKeyIsPushedOnTheRootAndGoingBackPopsItAndTellsItsViewModel()
        {
            TestPhone.CreateApp();
            BackupRestoreViewModel viewModelBefore = App.VMLocator.BackupRestoreVM;
            // With no second argument the page is pushed on the root's own stack, on top of the
            // landing page, as the next assertion checks.
            Await(App.nav.NavigateToAsync("BackupRestorePage"));
            Assert.Equal(new[] { typeof(LandingPage), typeof(BackupRestorePage) }, Root.Navigation.NavigationStack.Select(page => page.GetType()));
            // The pushed page is bound to the very instance the locator held before, not to a new
            // one.
            Assert.Same(viewModelBefore, Root.CurrentPage.BindingContext);
            Assert.Contains("[page] BackupRestorePage \"Backup & Restore\"", TestPhone.Run("show"));

            // Going back one page leaves the landing page on top, and popping BackupRestorePage is
            // what swaps in its new view model.
            Await(App.nav.GoBackXPagesAsync(1));
            Assert.IsType<LandingPage>(Root.CurrentPage);
            // BackupRestoreViewModel.OnPopAsync registers the view model anew: the next visit gets a fresh one.
            Assert.NotSame(viewModelBefore, App.VMLocator.BackupRestoreVM);
        }

        [Fact]
        public void GoingBackPastAModalClosesThePagesInItAndTellsEachViewModel()
        {
            TestPhone.CreateApp();
            SettingsViewModel settingsBefore = App.VMLocator.SettingsVM;
            BackupRestoreViewModel backupBefore = App.VMLocator.BackupRestoreVM;
            // Passing true opens SettingsPage as a modal inside its own NavigationPage, so the
            // next push lands in that modal while the root stack keeps only the landing page.
            Await(App.nav.NavigateToAsync("SettingsPage", true));
            Await(App.nav.NavigateToAsync("BackupRestorePage"));
            Assert.Single(Root.Navigation.NavigationStack);
            NavigationPage modal = (NavigationPage)Assert.Single(Root.Navigation.ModalStack);
            Assert.Equal(new[] { typeof(SettingsPage), typeof(BackupRestorePage) }, modal.Navigation.NavigationStack.Select(page => page.GetType()));

            // Five pages back is more than the two pages open in the modal, yet the call closes
            // the modal and stops at the landing page instead of failing, and both popped pages
            // get new view models.
            Await(App.nav.GoBackXPagesAsync(5));
            Assert.Empty(Root.Navigation.ModalStack);
            Assert.IsType<LandingPage>(Root.CurrentPage);
            Assert.NotSame(settingsBefore, App.VMLocator.SettingsVM);
            Assert.NotSame(backupBefore, App.VMLocator.BackupRestoreVM);
        }

        [Fact]
        public void EnumToIndexConverterOfTheUnitsPageRoundTripsThePressureUnit()
        {
            TestPhone.CreateApp();
            Await(App.nav.NavigateToAsync("SettingsUnitsContentPage"));
            // Choosing kPa by its shown text sets the picker index, which the converter turns back
            // into the enum value on the view model.
            TestPhone.Run("pick pickerPressureUnits kPa");
            Assert.Equal(PRESSUREUNITS.KPA, App.VMLocator.SettingsVM.iPressureUnits);

            // The other direction: setting the enum moves the picker to the matching item, seen in
            // the screen dump.
            App.VMLocator.SettingsVM.iPressureUnits = PRESSUREUNITS.INHG;
            Assert.Contains("Picker pickerPressureUnits: inHg (", TestPhone.Run("show"));
            // A picker with nothing chosen leaves the setting as it is.
            ((Picker)((Page)Root.CurrentPage).FindByName("pickerPressureUnits")).SelectedIndex = -1;
            Assert.Equal(PRESSUREUNITS.INHG, App.VMLocator.SettingsVM.iPressureUnits);
        }

        [Fact]
        public void DeviceInfoPopupIsPushedAndClosedAndItsAnimationHooksTellTheViewModel()
        {
            TestPhone.CreateApp();
            // Showing device info pushes an AlertPage popup; the wait lasts until exactly one
            // popup is on the stack.
            App.ShowDeviceInfo("SN-4821", "1.2", "3.4");
            Assert.True(Phone.RunUntil(() => PopupNavigation.Instance.PopupStack.Count == 1));
            string sScreen = TestPhone.Run("show");
            Assert.Contains("[popup] AlertPage", sScreen);
            Assert.Contains("Label -: Device Info", sScreen);
            Assert.Contains("Serial Number: SN-4821", sScreen);
            // The popup open, a second call shows nothing more.
            App.ShowDeviceInfo("SN-9999", "", "");
            // Pumping gives the second call time to push a popup, so the single-popup check
            // doesn't pass just because nothing had run yet.
            Phone.Pump(50);
            Assert.Single(PopupNavigation.Instance.PopupStack);

            TestPhone.Run("tap OK");
            // OnDisappearingAnimationBegin of the page lets the view model know, so the next device info shows.
            Assert.True(Phone.RunUntil(() => !App.VMLocator.AlertPageVM.bVisible, 3000));
            Assert.Empty(PopupNavigation.Instance.PopupStack);
            // Once the view model has been told the popup is gone, the same call pushes a new
            // popup with the new serial number.
            App.ShowDeviceInfo("SN-9999", "", "");
            Assert.True(Phone.RunUntil(() => PopupNavigation.Instance.PopupStack.Count == 1));
            Assert.Contains("Serial Number: SN-9999", TestPhone.Run("show"));
        }

        [Fact]
        public void TimedAlertIsClosedByTheTimerItsAppearingHookStarts()
        {
            TestPhone.CreateApp();
            AlertPage alertPage = new AlertPage();
            App.VMLocator.AlertPageVM.SetTitleText("Leak test passed");
            // Title and duration are set on the shared view model before the push, because the
            // page's appearing hook starts the closing timer from that duration.
            App.VMLocator.AlertPageVM.SetDuration(100);
            PopupNavigation.Instance.PushAsync(alertPage);
            Assert.True(Phone.RunUntil(() => App.VMLocator.AlertPageVM.bVisible));
            Assert.Contains("Label -: Leak test passed", TestPhone.Run("show"));
            // The timer closes the popup, and OnDisappearingAnimationBegin of the page lets the view model know.
            Assert.True(Phone.RunUntil(() => !App.VMLocator.AlertPageVM.bVisible, 3000));
            Assert.Empty(PopupNavigation.Instance.PopupStack);

            // Closed by hand before its time, the alert's timer leaves the alert shown after it open.
            App.VMLocator.AlertPageVM.SetDuration(500);
            PopupNavigation.Instance.PushAsync(new AlertPage());
            Assert.True(Phone.RunUntil(() => App.VMLocator.AlertPageVM.bVisible));
            TestPhone.Run("tap OK");
            Assert.True(Phone.RunUntil(() => !App.VMLocator.AlertPageVM.bVisible));
            // The test expects a popup pushed with a duration of zero to be still open after 1000
            // of pumping, which is longer than the earlier 500 timer.
            App.VMLocator.AlertPageVM.SetDuration(0);
            PopupNavigation.Instance.PushAsync(new AlertPage());
            Phone.Pump(1000);
            Assert.Single(PopupNavigation.Instance.PopupStack);
        }
    }
}
