/*
 * Connects the clamp meter reading page's buttons and back key to the shared view model held by
 * App.VMLocator, which also serves as the page's binding context. Each button is identified by its
 * StyleId. Pressing an enabled button sets its color property to Blur_Color. Releasing it sets the
 * color back to Void_Color and runs the matching command. The back key is handed to the view
 * model, and GetView exposes the page's plot element.
 */
using System;
using OxyPlot;
using Xamarin.Forms;
using DorviRen.Resources;
using DorviRen.ViewModels;
using DorviRen.Resources.Enums;

namespace DorviRen.Pages
{
    public partial class ClampmeterPage : BaseContentPage
    {
        public ClampmeterPage()
        {
            // InitializeComponent must run before anything else here, because it builds the
            // elements the handlers and GetView rely on.
            this.InitializeComponent();
            // The binding context is the same view model instance the handlers read from
            // App.VMLocator, so bound colors and the handlers' changes stay in step.
            this.BindingContext = App.VMLocator.ClampMeterReadingVM;
        }
        protected override bool OnBackButtonPressed()
        {
            // Back navigation is left entirely to the view model's OnBackButtonClicked.
            App.VMLocator.ClampMeterReadingVM.OnBackButtonClicked();
            // Returning true tells Xamarin.Forms the press is handled, so the default pop of this
            // page does not happen.
            return true;
        }

        /// <summary>
        /// Gives press feedback only, without running any command. A sender that is not a Button,
        /// or one with an empty StyleId or an unrecognised StyleId, changes nothing.
        /// </summary>
        private void Button_Pressed(object sender, EventArgs e)
        {
            Button pressedButton = sender as Button;
            if (pressedButton != null)
            {
                if (!string.IsNullOrEmpty(pressedButton.StyleId))
                {
                    var ClampMeterVM = App.VMLocator.ClampMeterReadingVM;
                    switch (pressedButton.StyleId)
                    {
                        case "rel":
                            // When the matching Enable_ flag is false, the handler returns early,
                            // so a disabled button gets no highlight.
                            if (ClampMeterVM.Enable_REL == false)
                                return;
                            ClampMeterVM.i_ButtonColor_Rel = ClampMeterViewModel.Blur_Color;
                            break;
                        case "rec":
                            if (ClampMeterVM.Enable_REC == false)
                                return;
                            ClampMeterVM.i_ButtonColor_Rec = ClampMeterViewModel.Blur_Color;
                            break;
                        case "hold":
                            if (ClampMeterVM.Enable_HOLD == false)
                                return;
                            ClampMeterVM.i_ButtonColor_Hold = ClampMeterViewModel.Blur_Color;
                            break;
                        case "inrush":
                            if (ClampMeterVM.Enable_INRUSH == false)
                                return;
                            ClampMeterVM.i_ButtonColor_Inrush = ClampMeterViewModel.Blur_Color;
                            break;
                        case "range":
                            if (ClampMeterVM.Enable_RANGE == false)
                                return;
                            ClampMeterVM.i_ButtonColor_Range = ClampMeterViewModel.Blur_Color;
                            break;
                        case "function":
                            if (ClampMeterVM.Enable_FUN == false)
                                return;
                            ClampMeterVM.i_ButtonColor_Function = ClampMeterViewModel.Blur_Color;
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Mirrors Button_Pressed with the same StyleId keys and Enable_ checks. Here the color is
        /// restored before the command runs, so the command fires on release rather than on press.
        /// </summary>
        private void Button_Released(object sender, EventArgs e)
        {
            Button pressedButton = sender as Button;
            if (pressedButton != null)
            {
                if (!string.IsNullOrEmpty(pressedButton.StyleId))
                {
                    var ClampMeterVM = App.VMLocator.ClampMeterReadingVM;
                    switch (pressedButton.StyleId)
                    {
                        case "rel":
                            if (ClampMeterVM.Enable_REL == false)
                                return;
                            ClampMeterVM.i_ButtonColor_Rel = ClampMeterViewModel.Void_Color;
                            // REL, HOLD and INRUSH commands take no parameter, so null is passed.
                            ClampMeterVM.RELCommand.Execute(null);
                            break;
                        case "rec":
                            if (ClampMeterVM.Enable_REC == false)
                                return;
                            ClampMeterVM.i_ButtonColor_Rec = ClampMeterViewModel.Void_Color;
                            // REC and RANGE commands are given an OPEN state value instead of
                            // null.
                            ClampMeterVM.RECCommand.Execute(CLAMP_METER_REC_STATE.OPEN);
                            break;
                        case "hold":
                            if (ClampMeterVM.Enable_HOLD == false)
                                return;
                            ClampMeterVM.i_ButtonColor_Hold = ClampMeterViewModel.Void_Color;
                            ClampMeterVM.HOLDCommand.Execute(null);
                            break;
                        case "inrush":
                            if (ClampMeterVM.Enable_INRUSH == false)
                                return;
                            ClampMeterVM.i_ButtonColor_Inrush = ClampMeterViewModel.Void_Color;
                            ClampMeterVM.INRUSHCommand.Execute(null);
                            break;
                        case "range":
                            if (ClampMeterVM.Enable_RANGE == false)
                                return;
                            ClampMeterVM.i_ButtonColor_Range = ClampMeterViewModel.Void_Color;
                            ClampMeterVM.RANGECommand.Execute(CLAMP_METER_RNG_STATE.OPEN);
                            break;
                        case "function":
                            if (ClampMeterVM.Enable_FUN == false)
                                return;
                            // The value passed to the function command defaults to NONE and
                            // becomes OPEN only for a non-DC device in one of the listed rotary
                            // states. For example, a non-DC device at OHM passes OPEN, while a DC
                            // device at OHM passes NONE.
                            CLAMP_METER_FUN_STATE fun_state = CLAMP_METER_FUN_STATE.NONE;
                            ClampMeterVM.i_ButtonColor_Function = ClampMeterViewModel.Void_Color;
                            // Device type is checked first, so for a DC device the rotary state is
                            // never consulted.
                            if (ClampMeterVM.Device_Type == CLAMPMETER_DEVICE_TYPE.DC)
                                fun_state = CLAMP_METER_FUN_STATE.NONE;
                            else if (ClampMeterVM.RotaryState == CLAMPMETER_ROTARY_STATE.DC_KW
                                || ClampMeterVM.RotaryState == CLAMPMETER_ROTARY_STATE.AC_KW
                                || ClampMeterVM.RotaryState == CLAMPMETER_ROTARY_STATE.AC_KVA
                                || ClampMeterVM.RotaryState == CLAMPMETER_ROTARY_STATE.AC_KVAr
                                || ClampMeterVM.RotaryState == CLAMPMETER_ROTARY_STATE.OHM
                                || ClampMeterVM.RotaryState == CLAMPMETER_ROTARY_STATE.BEEP
                                || ClampMeterVM.RotaryState == CLAMPMETER_ROTARY_STATE.DIODE
                                || ClampMeterVM.RotaryState == CLAMPMETER_ROTARY_STATE.DCV
                                || ClampMeterVM.RotaryState == CLAMPMETER_ROTARY_STATE.ACV
                                || ClampMeterVM.RotaryState == CLAMPMETER_ROTARY_STATE.DCA
                                || ClampMeterVM.RotaryState == CLAMPMETER_ROTARY_STATE.ACA)
                                fun_state = CLAMP_METER_FUN_STATE.OPEN;
                            // The command runs in every enabled case, including when the state
                            // stays NONE.
                            ClampMeterVM.FUNCTIONCommand.Execute(fun_state);
                            break;
                        default:
                            break;
                    }
                }
            }
        }
        /// <summary>
        /// Returns the page's plot element typed as a plain View, so callers need not know its
        /// concrete type.
        /// </summary>
        public View GetView()
        {
            return this.plot;
        }
    }
}
