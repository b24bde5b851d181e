/*
 * Shows a clamp meter screen bound to the shared clamp meter view model, and turns button presses
 * into view-model commands. Each size change recomputes the fonts and layout rectangles from the
 * page height. A press sets a blur image, and for range, rec and function it starts a hold timer
 * in Check. Check polls checkState every 100 ms and, after 15 ticks, runs the long-press command
 * and sets timeCheck. Button_Released clears checkState to stop that timer and runs the
 * short-press command only if timeCheck was not set.
 */
using System;
using Xamarin.Forms;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms.Xaml;
using DorviRen.Resources.Enums;

namespace DorviRen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ClampmeterDevicePage : BaseContentPage
    {
        public ClampmeterDevicePage()
        {
            InitializeComponent();
            SizeChanged += BaseContentPage_SizeChanged;
            SetValue(EnableBackButtonOverrideProperty, true);

            BindingContext = App.VMLocator.ClampMeterReadingVM;
            App.VMLocator.ClampMeterReadingVM.liveClampmeterDevicePage = this;
        }

        protected override bool OnBackButtonPressed()
        {
            App.VMLocator.ClampMeterReadingVM.OnBackButtonClicked();
            // Returning true tells Xamarin.Forms the back press is handled, so the page is not
            // popped here and the view model decides what happens.
            return true;
        }

        public void CalculateView()
        {
            try
            {
                // Xamarin.Forms reports -1 before the page has been laid out, so there is nothing
                // to size yet.
                if (Height == -1)
                    return;

                var vm = App.VMLocator.ClampMeterReadingVM;

                // Example: Height 800 and Width 500 give size_main_width ≈ 437.2, size_main ≈
                // 100.9 and Left_Bounds ≈ 31.4, which centres the design horizontally.
                double ratio = 1.83;
                double size_main_width = Height / ratio;
                double size_main = (Height) / 7.927;
                double Left_Bounds = (this.Width - size_main_width) / 2;

                // The int cast truncates: on an iOS phone, 100.9 × 1.4 ≈ 141.3 becomes 141.
                vm.Font_Page_Main = vm.Font_DevicePage_Main =
                    (int)(size_main * (Device.RuntimePlatform.Equals("iOS") ? (Device.Idiom == TargetIdiom.Tablet ? 1.51 : 1.4) : (Device.Idiom == TargetIdiom.Tablet ? 1.39 : 1.3)));
                vm.Font_Page_Sub = vm.Font_DevicePage_Sub =
                    (int)(size_main * (Device.RuntimePlatform.Equals("iOS") ? (Device.Idiom == TargetIdiom.Tablet ? 1.12 : 1) : (Device.Idiom == TargetIdiom.Tablet ? 0.9 : 0.82)));
                vm.Font_Data_Sub = (int)(size_main * (Device.Idiom == TargetIdiom.Tablet ? 0.9 : 0.82));
                vm.Font_Data_Record = (int)(size_main * (Device.Idiom == TargetIdiom.Tablet ? 0.6 : 0.5));

                // Horizontal positions are offsets from Left_Bounds and vertical ones are
                // fractions of Height; on iOS the LCD is raised by 5 units.
                vm.LayoutBounds_Display_LCD = new Rectangle(new Point(Left_Bounds + size_main_width / 6.49, Height / 2.185 - (Device.RuntimePlatform.Equals("iOS") ? 5 : 0)), new Size(size_main_width / 1.44, Height / 3.21));
                vm.LayoutBounds_Display_Button = new Rectangle(new Point(Left_Bounds + size_main_width / 5.92, Height / 1.172), new Size(size_main_width / 1.5, Height / 8.3));
                // The rotary switch is square, with both sides set to Height / 3.17.
                vm.LayoutBounds_RotarySwicth = new Rectangle(new Point(Left_Bounds + size_main_width / 2.4, Height / 20.51), new Size(Height / 3.17, Height / 3.17));
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// True while Check should keep counting; Button_Released clears it to stop the loop on its
        /// next pass.
        /// </summary>
        private bool checkState { get; set; } = false;

        /// <summary>
        /// Set once a long press has fired, so the following release skips its short-press command.
        /// </summary>
        private bool timeCheck { get; set; } = false;

        private void Button_Pressed(object sender, EventArgs e)
        {
            var bt = sender as Button;
            if (bt != null && !string.IsNullOrEmpty(bt.StyleId))
            {
                // Cleared so that a long press from an earlier touch cannot suppress this button's
                // release.
                timeCheck = false;
                var vm = App.VMLocator.ClampMeterReadingVM;

                switch ((sender as Button).StyleId)
                {
                    // rel, hold and inrush return before Check, so they only act on release, while
                    // range, rec and function start the hold timer.
                    case "rel":
                        vm.ImageSource_Blur = "clampmeter_bt_rel_blur";
                        return;
                    case "hold":
                        vm.ImageSource_Blur = "clampmeter_bt_hold_blur";
                        return;
                    case "range":
                        vm.ImageSource_Blur = "clampmeter_bt_range_blur";
                        break;
                    case "rec":
                        vm.ImageSource_Blur = "clampmeter_bt_rec_blur";
                        break;
                    case "inrush":
                        vm.ImageSource_Blur = "clampmeter_bt_inrush_blur";
                        return;
                    case "function":
                        vm.ImageSource_Blur = "clampmeter_bt_function_blur";
                        break;
                    default:
                        break;
                }
                

                // An unknown StyleId also reaches Check: after the timer it sets timeCheck and
                // vibrates, but runs no command.
                Check(bt.StyleId);
            }
        }

        private int count { get; set; } = 0;
        
        /// <summary>
        /// Runs as async void on the UI thread, so the loop yields at each delay and a release can
        /// stop it in between.
        /// </summary>
        private async void Check(string id)
        {
            var vm = App.VMLocator.ClampMeterReadingVM;

            timeCheck = false;
            checkState = true;
            count = 0;

            while (checkState)
            {
                // The count is tested before each 100 ms delay, so it reaches 15 after about 1.5 s
                // of holding.
                if (count == 15)
                {
                    count = 0;
                    checkState = false;
                    timeCheck = true;
                    vm.ImageSource_Blur = "";
                    switch (id)
                    {
                        case "range":
                            // Long presses pass an explicit state value, while the short press in
                            // Button_Released passes null.
                            vm.RANGECommand.Execute(CLAMP_METER_RNG_STATE.AUTO);
                            break;
                        case "rec":
                            vm.RECCommand.Execute(CLAMP_METER_REC_STATE.OFF);
                            break;
                        case "function":
                            vm.FUNCTIONCommand.Execute(CLAMP_METER_FUN_STATE.LONG);
                            break;
                    }
                    
                    try
                    {
                        // The longer 700 ms pulse marks the long press; vibration errors are
                        // ignored so the command still stands.
                        Vibration.Vibrate(700);
                    }catch(Exception)
                    {

                    }

                    break;
                }

                await Task.Delay(100);
                count++;
            }
        }

        private async void Button_Released(object sender, EventArgs e)
        {
            // Stops the hold loop in Check, whether or not it has fired.
            checkState = false;
            var vm = App.VMLocator.ClampMeterReadingVM;
            vm.ImageSource_Blur = "";


            if (timeCheck){
                timeCheck = false;
                return;
            }
               

            var bt = sender as Button;
            if (bt != null && !string.IsNullOrEmpty(bt.StyleId))
            {
                try
                {
                    // The previous vibration is cancelled and a short pause is given before a 250
                    // ms pulse for the short press.
                    Vibration.Cancel();
                    await Task.Delay(10);
                    Vibration.Vibrate(250);
                }catch(Exception)
                {

                }



                switch (bt.StyleId)
                {
                    case "rel":
                        vm.RELCommand.Execute(null);
                        break;
                    case "hold":
                        vm.HOLDCommand.Execute(null);
                        break;
                    case "range":
                        vm.RANGECommand.Execute(null);
                        break;
                    case "rec":
                        vm.RECCommand.Execute(null);
                        break;
                    case "inrush":
                        vm.INRUSHCommand.Execute(null);
                        break;
                    case "function":
                        vm.FUNCTIONCommand.Execute(null);
                        break;
                    default:
                        break;
                }
            }
        }

        private void BaseContentPage_SizeChanged(object sender, EventArgs e)
        {
            CalculateView();
        }
    }
}
