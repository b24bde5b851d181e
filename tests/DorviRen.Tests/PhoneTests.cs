using System.Linq;
using PhoneHost;
using Xamarin.Forms;
using Xunit;

namespace DorviRen.Tests
{
    /// <summary>
    /// The phone stand-in: Appearing as a renderer sends it, the screen as text, and touches.
    /// </summary>
    public class PhoneTests
    {
        #region Pages
        /// <summary>
        /// Public counters, so the tests can read exactly how many times each lifecycle callback
        /// ran.
        /// </summary>
        private class CountingPage : ContentPage
        {
            public int iAppearing;
            public int iDisappearing;

            protected override void OnAppearing()
            {
                base.OnAppearing();
                iAppearing++;
            }

            protected override void OnDisappearing()
            {
                base.OnDisappearing();
                iDisappearing++;
            }
        }
        #endregion

        [Fact]
        public void PushedPageAppearsShowsItsViewsAndGoesBack()
        {
            TestPhone.Start();
            CountingPage pageRoot = new CountingPage { Title = "Root", Content = new Label { Text = "First page" } };
            TestPhone.Launch(new Application { MainPage = new NavigationPage(pageRoot) });
            // Launching makes the root page appear once.
            Assert.Equal(1, pageRoot.iAppearing);

            int iClicks = 0;
            Label labelCount = new Label { Text = "No taps", StyleId = "lblCount" };
            Button button = new Button { Text = "Count" };
            button.Clicked += async (sender, e) =>
            {
                // The await continues on the main thread, through the phone's queue.
                await System.Threading.Tasks.Task.Delay(10);
                iClicks++;
                labelCount.Text = iClicks + " taps";
            };
            CountingPage page = new CountingPage { Title = "Second", Content = new StackLayout { Children = { labelCount, button } } };
            // The push is not awaited, yet the asserts that follow expect the new page to have
            // appeared and the root to have disappeared already.
            pageRoot.Navigation.PushAsync(page);

            Assert.Equal(1, page.iAppearing);
            Assert.Equal(1, pageRoot.iDisappearing);
            // show lists the page as "[page] Type "Title"" and each view as "Kind name: text",
            // with "-" where the view has no StyleId.
            string sScreen = TestPhone.Run("show");
            Assert.Contains("[page] CountingPage \"Second\"", sScreen);
            Assert.Contains("Label lblCount: No taps", sScreen);
            Assert.Contains("Button -: Count", sScreen);

            TestPhone.Run("tap Count");
            // The tap returns before the delayed continuation runs; RunUntil keeps the phone going
            // for up to 2000 ms until the count reaches 1.
            Assert.True(Phone.RunUntil(() => iClicks == 1, 2000));
            Assert.Equal("1 taps", Screen.Items().Single(item => item.sName == "lblCount").sText);

            TestPhone.Run("back");
            Assert.Equal(1, page.iDisappearing);
            // Going back makes the root appear a second time.
            Assert.Equal(2, pageRoot.iAppearing);
            Assert.Contains("Label -: First page", TestPhone.Run("show"));
        }

        [Fact]
        public void TabsAndModalsAppearAndDisappearAsOnAPhone()
        {
            TestPhone.Start();
            CountingPage pageOne = new CountingPage { Title = "One" };
            CountingPage pageTwo = new CountingPage { Title = "Two", Content = new Entry { StyleId = "txtNote", Placeholder = "Note" } };
            TabbedPage tabbedPage = new TabbedPage { Children = { pageOne, pageTwo } };
            TestPhone.Launch(new Application { MainPage = tabbedPage });
            Assert.Equal(1, pageOne.iAppearing);
            // Only the selected first tab appears at launch.
            Assert.Equal(0, pageTwo.iAppearing);

            TestPhone.Run("tab Two");
            Assert.Equal(1, pageOne.iDisappearing);
            Assert.Equal(1, pageTwo.iAppearing);
            string sNote = null;
            ((Entry)pageTwo.Content).Completed += (sender, e) => sNote = ((Entry)sender).Text;
            // Typing into the Entry must also raise Completed, which copies the text out.
            TestPhone.Run("type txtNote boiler serviced");
            Assert.Equal("boiler serviced", sNote);

            CountingPage pageModal = new CountingPage { Title = "Modal" };
            pageTwo.Navigation.PushModalAsync(pageModal);
            // The modal push is not awaited either; a short wait lets the phone run before the
            // counts are checked.
            TestPhone.Run("wait 10");
            Assert.Equal(1, pageModal.iAppearing);
            Assert.Equal(1, pageTwo.iDisappearing);
            // The modal comes first in show, marked [modal].
            Assert.StartsWith("[modal] CountingPage \"Modal\"", TestPhone.Run("show"));

            TestPhone.Run("back");
            Assert.Equal(1, pageModal.iDisappearing);
            Assert.Equal(2, pageTwo.iAppearing);
            // Closing the modal makes the tab appear again, and the Entry keeps the typed text.
            Assert.Contains("Entry txtNote: boiler serviced", TestPhone.Run("show"));
        }
    }
}
