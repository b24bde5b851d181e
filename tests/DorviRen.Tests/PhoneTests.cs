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
            pageRoot.Navigation.PushAsync(page);

            Assert.Equal(1, page.iAppearing);
            Assert.Equal(1, pageRoot.iDisappearing);
            string sScreen = TestPhone.Run("show");
            Assert.Contains("[page] CountingPage \"Second\"", sScreen);
            Assert.Contains("Label lblCount: No taps", sScreen);
            Assert.Contains("Button -: Count", sScreen);

            TestPhone.Run("tap Count");
            Assert.True(Phone.RunUntil(() => iClicks == 1, 2000));
            Assert.Equal("1 taps", Screen.Items().Single(item => item.sName == "lblCount").sText);

            TestPhone.Run("back");
            Assert.Equal(1, page.iDisappearing);
            Assert.Equal(2, pageRoot.iAppearing);
            Assert.Contains("Label -: First page", TestPhone.Run("show"));
        }
    }
}
