/*
 * Builds display text for the temperature difference and battery level, reads identity, unit and
 * calibration values from Bluetooth LE characteristics, and sends factory commands to the device.
 * Every read method first waits on semaphoreSlimBLE, so Bluetooth operations in this class run one
 * at a time. Each read also resets its target value to a default before reading and restores that
 * default on any exception. A factory command is written through WriteFactoryCharacteristic, and
 * its reply is then awaited on FactoryReadBackTask; GetDC711ModelAndUpdate turns that reply into
 * _dc711Model and bShowNOReading. The two string getters have side effects: each read also sets
 * bound colour and font-size properties.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Ioc;
using System;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;
using DorviRen.Resources.Enums;
using Plugin.BLE.Abstractions.Contracts;
using Xamarin.Forms;
using Acr.UserDialogs;
using Plugin.BLE.Abstractions.EventArgs;
using System.Threading;
using Plugin.BLE.Abstractions.Exceptions;
using System.Linq;
using Plugin.BLE.Abstractions;

using System.Text;
using System.Globalization;
using SQLite;
using DorviRen.Helpers;

using GalaSoft.MvvmLight.Views;

using Xamarin.Essentials;
using DorviRen.Utilities.Helpers;
using DorviRen.Pages;

namespace DorviRen.ViewModels
{
    public partial class DC710DC711ReadingViewModel : BaseViewModel
    {
        /// <summary>
        /// Each time the binding reads this getter, it recomputes the difference in °C into
        /// _dTemperatureDifferenceReadingDegsC, sets the colour properties and returns the
        /// formatted text. Any other code that needs the numeric difference therefore gets a value
        /// only as fresh as the last read of this property.
        /// </summary>
        public string sTemperatureDifferenceReadingCurrentUnits
        {
            get
            {
                // In difference mode the value is probe 1 minus probe 2. Infinity in either probe
                // marks a missing reading and gives "----".
                if (App.SelectedReadingType == READINGTYPE.DIFFTEMP)
                {
                    // Double.IsInfinity is true for both positive and negative infinity, so either
                    // sign counts as no reading. Unlike the FGA paths, this early return leaves
                    // iTempDiffReadingFontSize unchanged.
                    if (Double.IsInfinity(_dTemperature1ReadingDegsC) || Double.IsInfinity(_dTemperature2ReadingDegsC))
                    {
                        _sTemperatureDifferenceReadingCurrentUnits = "----";
                        // The difference is stored as NegativeInfinity, the same no-reading marker
                        // the IsInfinity checks look for.
                        _dTemperatureDifferenceReadingDegsC = Double.NegativeInfinity;
                        TextColorDiffReading = Color.White;
                        BackGroundColorDiffReading = AppResources.TPIFGAReadingBackColor();
                        return _sTemperatureDifferenceReadingCurrentUnits;
                    }
                    _dTemperatureDifferenceReadingDegsC = _dTemperature1ReadingDegsC - _dTemperature2ReadingDegsC;
                }
                else if (App.SelectedReadingType == READINGTYPE.FGA)
                {
                    // In FGA mode probe 1 is always needed. The value subtracted from it depends
                    // on bInternalTemperatureEnabled.
                    if (Double.IsInfinity(_dTemperature1ReadingDegsC))
                    {
                        _sTemperatureDifferenceReadingCurrentUnits = "----";
                        _dTemperatureDifferenceReadingDegsC = Double.NegativeInfinity;
                        TextColorDiffReading = Color.White;
                        BackGroundColorDiffReading = AppResources.TPIFGAReadingBackColor();
                        iTempDiffReadingFontSize = iFGAReadingFontSize;
                        return _sTemperatureDifferenceReadingCurrentUnits;
                    }

                    // When the internal temperature is enabled, it replaces probe 2 as the
                    // reference, and probe 2 is not checked at all.
                    if (bInternalTemperatureEnabled)
                    {
                        if (Double.IsInfinity(_dInternalTemperatureDegsC))
                        {
                            _sTemperatureDifferenceReadingCurrentUnits = "----";
                            _dTemperatureDifferenceReadingDegsC = Double.NegativeInfinity;
                            TextColorDiffReading = Color.White;
                            BackGroundColorDiffReading = AppResources.TPIFGAReadingBackColor();
                            iTempDiffReadingFontSize = iFGAReadingFontSize;
                            return _sTemperatureDifferenceReadingCurrentUnits;
                        }

                        // Example: probe 1 at 180.0 and internal at 20.5 gives 159.5 °C before
                        // unit conversion.
                        _dTemperatureDifferenceReadingDegsC = _dTemperature1ReadingDegsC - _dInternalTemperatureDegsC;
                    }
                    else
                    {
                        if (Double.IsInfinity(_dTemperature2ReadingDegsC))
                        {
                            _sTemperatureDifferenceReadingCurrentUnits = "----";
                            _dTemperatureDifferenceReadingDegsC = Double.NegativeInfinity;
                            TextColorDiffReading = Color.White;
                            BackGroundColorDiffReading = AppResources.TPIFGAReadingBackColor();
                            iTempDiffReadingFontSize = iFGAReadingFontSize;
                            return _sTemperatureDifferenceReadingCurrentUnits;
                        }
                        _dTemperatureDifferenceReadingDegsC = _dTemperature1ReadingDegsC - _dTemperature2ReadingDegsC;
                    }
                }
                else
                {
                    // A reading type that is neither DIFFTEMP nor FGA always shows the placeholder
                    // with the normal colours.
                    _sTemperatureDifferenceReadingCurrentUnits = "----";
                    _dTemperatureDifferenceReadingDegsC = Double.NegativeInfinity;
                    TextColorDiffReading = Color.White;
                    BackGroundColorDiffReading = AppResources.TPIFGAReadingBackColor();
                    iTempDiffReadingFontSize = iFGAReadingFontSize;
                    return _sTemperatureDifferenceReadingCurrentUnits;
                }

                
                // Only a strictly negative difference turns red: white text on a red background,
                // as on the difference tab, whose text is always white. Zero keeps the normal
                // colours.
                if (_dTemperatureDifferenceReadingDegsC < 0.0)
                {
                    TextColorDiffReading = Color.White;
                    BackGroundColorDiffReading = Color.Red;
                }
                else
                {
                    TextColorDiffReading = Color.White;
                    BackGroundColorDiffReading = AppResources.TPIFGAReadingBackColor();
                }

                // The value is converted from °C by ConvertDegCDifferenceToCurrentUnits and then
                // rounded to one decimal. Example: probe 1 at 65.34 and probe 2 at 20.10 give
                // 45.24, shown as "45.2". "F1" uses the current culture, so the decimal separator
                // can be a comma. A difference of -0.04 turns the background red but prints as
                // "-0.0".
                _sTemperatureDifferenceReadingCurrentUnits = String.Format("{0:F1}", App.SettingsData.ConvertDegCDifferenceToCurrentUnits(_dTemperatureDifferenceReadingDegsC));
                // The unit text comes from the settings, so it follows the user's chosen units
                // rather than the device's.
                _sTemperatureDifferenceReadingCurrentUnits = _sTemperatureDifferenceReadingCurrentUnits + " " + App.SettingsData.sTemperatureUnits;
                iTempDiffReadingFontSize = iFGAReadingFontSize;

                return _sTemperatureDifferenceReadingCurrentUnits;
            }
        }

        /// <summary>
        /// Set from MvvmLight raises PropertyChanged only when the new colour differs, so repeated
        /// getter reads do not cause extra redraws.
        /// </summary>
        public Color TextColorDiffReading
        {
            get => _textColorDiffReading;
            set => Set(ref _textColorDiffReading, value);
        }

        public Color BackGroundColorDiffReading
        {
            get => _backGroundColorDiffReading;
            set => Set(ref _backGroundColorDiffReading, value);
        }

        //Battery Percentage
        public string sBatteryPercentage
        {
            // Only the first byte of byteArrayBatteryCharacteristicReading is used, because the
            // loop breaks after one pass. Above 50 is green, 26 to 50 is dark orange, and 25 or
            // below is red. Example: a byte of 30 gives "30%" in dark orange.
            get
            {
                // An empty, non-null array skips the loop, so the previous text and colour are
                // returned unchanged.
                if (byteArrayBatteryCharacteristicReading != null)
                {
                    int iBatteryPercentage;

                    foreach (byte value in byteArrayBatteryCharacteristicReading)
                    {
                        // The byte is taken as 0–255 with no clamping; 200 would show "200%" in
                        // green.
                        iBatteryPercentage = Convert.ToInt32(value);
                        if (iBatteryPercentage > 50)
                        {
                            ColorBatteryPercentage = Color.Green;
                        }
                        else if ((iBatteryPercentage > 25) && (iBatteryPercentage <= 50))
                        {
                            ColorBatteryPercentage = Color.DarkOrange;
                        }
                        else
                        {
                            ColorBatteryPercentage = Color.Red;
                        }

                        _sBatteryPercentage = iBatteryPercentage.ToString();
                        _sBatteryPercentage += "%";

                        break;
                    }
                }
                else
                {
                    // No battery reading yet: black text and the "----" placeholder.
                    ColorBatteryPercentage = Color.Black;
                    _sBatteryPercentage = "----";
                }


                return _sBatteryPercentage;
            }
        }

        //Battery Percentage
        public Color ColorBatteryPercentage
        {
            get => _colorBatteryPercentage;
            set => Set(ref _colorBatteryPercentage, value);
        }

        /// <summary>
        /// Clearing sSerialNumber first means a missing characteristic or a failed read leaves an
        /// empty string rather than a stale serial. StringValue decodes the bytes just read as
        /// text.
        /// </summary>
        public async Task ReadSerialNumber()
        {
            // The wait comes before the try, so finally releases only a semaphore this call
            // actually acquired.
            await semaphoreSlimBLE.WaitAsync();
            try
            {
                sSerialNumber = "";
                if (serialnumberCharacteristic != null)
                {
                    await serialnumberCharacteristic.ReadAsync();
                    sSerialNumber = serialnumberCharacteristic?.StringValue;
                }
            }
            catch
            {
                sSerialNumber = "";
            }
            finally
            {
                semaphoreSlimBLE.Release();
            }
        }

        /// <summary>
        /// Same pattern as ReadSerialNumber, for the hardware version.
        /// </summary>
        public async Task ReadHardwareVersion()
        {
            await semaphoreSlimBLE.WaitAsync();
            try
            {
                sHardwareVersion = "";
                if (hardwareversionCharacteristic != null)
                {
                    await hardwareversionCharacteristic.ReadAsync();
                    sHardwareVersion = hardwareversionCharacteristic?.StringValue;
                }
            }
            catch
            {
                sHardwareVersion = "";
            }
            finally
            {
                semaphoreSlimBLE.Release();
            }
        }

        /// <summary>
        /// Same pattern as ReadSerialNumber, for the firmware version.
        /// </summary>
        public async Task ReadFirmwareVersion()
        {
            await semaphoreSlimBLE.WaitAsync();
            try
            {
                sFirmwareVersion = "";
                if (firmwareversionCharacteristic != null)
                {
                    await firmwareversionCharacteristic.ReadAsync();
                    sFirmwareVersion = firmwareversionCharacteristic?.StringValue;
                }
            }
            catch
            {
                sFirmwareVersion = "";
            }
            finally
            {
                semaphoreSlimBLE.Release();
            }
        }

        /// <summary>
        /// Reads a 14-character information string. The digit at index 8 picks the temperature
        /// unit: 0 is °C, any other value is °F. The digit at index 13 picks one of eight pressure
        /// units (0–7); any other value gives mmH2O. Example: '1' at index 8 and '4' at index 13
        /// give °F and kPa.
        /// </summary>
        public async Task ReadInformation()
        {
            await semaphoreSlimBLE.WaitAsync();
            try
            {

                // Defaults are set before the read, so a null characteristic leaves mbar and °C in
                // place.
                sPressureUnitsCharacteristicReading = PRESSUREUNITS.MBAR.Description();
                sTemperatureUnitsCharacteristicReading = TEMPERATUREUNITS.DegC.Description();

                if (informationCharacteristic != null)
                {
                    var bytes = await informationCharacteristic.ReadAsync();

                    // A null StringValue makes the Length check throw, which lands in the catch
                    // and restores the defaults.
                    var sInformation = informationCharacteristic?.StringValue;

                    // Any other length is rejected by throwing, which has the same effect as a
                    // failed read: mbar and °C.
                    if (sInformation.Length != 14)
                        throw new ArgumentException();

                    // Char.GetNumericValue returns -1 for a non-digit. A letter at index 8
                    // therefore gives °F, and a letter at index 13 gives mmH2O.
                    var i1 = (int)Char.GetNumericValue(sInformation[3]);
                    var i2 = (int)Char.GetNumericValue(sInformation[8]);
                    var i3 = (int)Char.GetNumericValue(sInformation[13]);

                    if (i2 == 0)
                    {
                        sTemperatureUnitsCharacteristicReading = TEMPERATUREUNITS.DegC.Description();
                    }
                    else
                    {
                        sTemperatureUnitsCharacteristicReading = TEMPERATUREUNITS.DegF.Description();
                    }

                    if (i3 == 0)
                    {
                        sPressureUnitsCharacteristicReading = PRESSUREUNITS.MBAR.Description();
                    }
                    else if (i3 == 1)
                    {
                        sPressureUnitsCharacteristicReading = PRESSUREUNITS.PSI.Description();
                    }
                    else if (i3 == 2)
                    {
                        sPressureUnitsCharacteristicReading = PRESSUREUNITS.INH2O.Description();
                    }
                    else if (i3 == 3)
                    {
                        sPressureUnitsCharacteristicReading = PRESSUREUNITS.MH2O.Description();
                    }
                    else if (i3 == 4)
                    {
                        sPressureUnitsCharacteristicReading = PRESSUREUNITS.KPA.Description();
                    }
                    else if (i3 == 5)
                    {
                        sPressureUnitsCharacteristicReading = PRESSUREUNITS.HPA.Description();
                    }
                    else if (i3 == 6)
                    {
                        sPressureUnitsCharacteristicReading = PRESSUREUNITS.INHG.Description();
                    }
                    else if (i3 == 7)
                    {
                        sPressureUnitsCharacteristicReading = PRESSUREUNITS.MMHG.Description();
                    }
                    else
                    {
                        sPressureUnitsCharacteristicReading = PRESSUREUNITS.MMH2O.Description();
                    }

                }
            }
            catch
            {
                sPressureUnitsCharacteristicReading = PRESSUREUNITS.MBAR.Description();
                sTemperatureUnitsCharacteristicReading = TEMPERATUREUNITS.DegC.Description();
            }
            finally
            {
                semaphoreSlimBLE.Release();
            }
        }

        /// <summary>
        /// Parses the last calibration date from the characteristic's text. DateTime.MinValue
        /// stands for no date, both when the characteristic is absent and after any read or parse
        /// failure.
        /// </summary>
        public async Task ReadLastCalib()
        {
            await semaphoreSlimBLE.WaitAsync();
            try
            {
                _dtLastCalibrationDate = DateTime.MinValue;

                if (lastcalibCharacteristic != null)
                {
                    //checking basic characteristic reading
                    var bytes = await lastcalibCharacteristic.ReadAsync();

                    string sLine = lastcalibCharacteristic?.StringValue;

                    // The text must match "yyyy/MM/dd" exactly: four-digit year, two-digit month
                    // and day, slash-separated. Anything else throws FormatException, which is
                    // caught. With InvariantCulture, the '/' matches a literal slash.
                    _dtLastCalibrationDate = DateTime.ParseExact(sLine, "yyyy/MM/dd", CultureInfo.InvariantCulture);


                }
            }
            catch
            {
                _dtLastCalibrationDate = DateTime.MinValue;
            }
            finally
            {
                semaphoreSlimBLE.Release();
            }
        }

        /// <summary>
        /// Same as ReadLastCalib, but for the next calibration date in _dtNextCalibrationDate.
        /// </summary>
        public async Task ReadNextCalib()
        {
            await semaphoreSlimBLE.WaitAsync();
            try
            {
                _dtNextCalibrationDate = DateTime.MinValue;

                if (nextcalibCharacteristic != null)
                {
                    //checking basic characteristic reading
                    var bytes = await nextcalibCharacteristic.ReadAsync();

                    string sLine = nextcalibCharacteristic?.StringValue;

                    _dtNextCalibrationDate = DateTime.ParseExact(sLine, "yyyy/MM/dd", CultureInfo.InvariantCulture);

                }
            }
            catch
            {
                _dtNextCalibrationDate = DateTime.MinValue;
            }
            finally
            {
                semaphoreSlimBLE.Release();
            }

        }

        /// <summary>
        /// Sends the command as UTF-8 bytes. Returns true only after WriteAsync completes; it
        /// returns false when the characteristic is null or the write throws. The semaphore is held
        /// for the write only, not while the caller waits for the reply.
        /// </summary>
        private async Task<bool> WriteFactoryCharacteristic(string sCMD)
        {
            if (FactoryCharacteristic != null)
            {
                await semaphoreSlimBLE.WaitAsync();
                try
                {
                    byte[] Data = Encoding.UTF8.GetBytes(sCMD);
                    await FactoryCharacteristic.WriteAsync(Data);
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
                finally
                {
                    semaphoreSlimBLE.Release();
                }
            }

            return false;
        }

        //Return read back line
        private async Task<String> WriteReadFactoryCharacteristic(FACTORYCMD factoryCMD, int aiTimeoutmS=5000)
        {
            // The command text comes from the FACTORYCMD value's Description. Default timeout:
            // 5000 ms.
            string sCMD = "";
            sCMD = factoryCMD.Description();

            // A failed write returns "Error" right away, without waiting for a reply.
            if (await WriteFactoryCharacteristic(sCMD) == true)
            {
                try
                {
                    // Waits up to aiTimeoutmS for FactoryReadBackTask to produce the device's
                    // reply. It calls Reset on it only after a reply arrives. A
                    // TaskCanceledException on timeout becomes the string "Timeout".
                    var sResult = await FactoryReadBackTask.WaitAsync(aiTimeoutmS);
                    FactoryReadBackTask.Reset();
                    return sResult;

                }
                catch (TaskCanceledException)
                {
                    return "Timeout";
                }
            }
            else
            {
                return "Error";
            }
        }

        /// <summary>
        /// Gets the model from DC711 and updates the bShowNOReading variable
        /// </summary>
        private async Task GetDC711ModelAndUpdate()
        {
            // Without a factory characteristic, the model and bShowNOReading stay as they are.
            if (FactoryCharacteristic == null)
                return;

            string sResponse = await WriteReadFactoryCharacteristic(FACTORYCMD.GETMODEL, 5000);

            // Empty or write-error replies leave the model untouched. The alert appears only while
            // bConnectedAndReady is true, so a failure during disconnection raises no popup.
            if (sResponse == "" || sResponse == "Error")
            {
                if (bConnectedAndReady == true)
                    await FactoryPopup("Unable to Write Factory Command", Color.Red);
            }
            else if (sResponse == "Timeout")
            {
                // No reply in time falls back to the Default model, which hides the NO reading.
                _dc711Model = DC711MODEL.Default;
                bShowNOReading = false;
            }
            else
            {
                int iTemp;

                // The reply is trimmed and parsed as an integer, then cast to DC711MODEL. C#
                // allows casting an out-of-range integer, which falls to the final else and hides
                // the NO reading. Only NO and NO_HCO show it. A non-numeric reply hides it but
                // keeps the previous _dc711Model.
                if (Int32.TryParse(sResponse.Trim(), out iTemp))
                {
                    _dc711Model = (DC711MODEL)iTemp;
                    //Treat Default Model as not NO
                    if (_dc711Model == DC711MODEL.Default)
                        bShowNOReading = false;
                    else if (_dc711Model == DC711MODEL.HCO)
                        bShowNOReading = false;
                    else if (_dc711Model == DC711MODEL.NO)
                        bShowNOReading = true;
                    else if (_dc711Model == DC711MODEL.NO_HCO)
                        bShowNOReading = true;
                    else
                        bShowNOReading = false;
                }
                else
                    bShowNOReading = false;

            }
        }


        //Factory AlertMessage
        public async Task FactoryPopup(string sMessage, Color clrBackColor)
        {
            // The popup is shown only when the shared AlertPageVM is not already visible. bVisible
            // is set before the push, so a second call in the meantime is skipped. The page is
            // configured as an OK message titled "DC711", with white text and the given
            // background.
            if (App.VMLocator.AlertPageVM.bVisible == false)
            {
                App.VMLocator.AlertPageVM.bVisible = true;
                AlertPage alertPage = new AlertPage();
                App.VMLocator.AlertPageVM.enumAlertType = ALERTPAGETYPE.OKMESSAGE;
                App.VMLocator.AlertPageVM.SetTitleText("DC711");
                App.VMLocator.AlertPageVM.SetMessageText(sMessage);
                App.VMLocator.AlertPageVM.SetDuration(0);
                App.VMLocator.AlertPageVM.SetBackgroundColor(clrBackColor);
                App.VMLocator.AlertPageVM.SetTextColor(Color.White);

                //Pop up dialog for user to resolve connection issue
                await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(alertPage);
            }

        }

        /// <summary>
        /// First manometer serial number, read with the same clear, read and reset-on-failure
        /// pattern as the device serial.
        /// </summary>
        public async Task ReadSP620Serial()
        {
            await semaphoreSlimBLE.WaitAsync();
            try
            {
                sSerialNumberManometer = "";
                if (serialnumberCharacteristicManometer != null)
                {
                    await serialnumberCharacteristicManometer.ReadAsync();
                    sSerialNumberManometer = serialnumberCharacteristicManometer?.StringValue;
                }
            }
            catch
            {
                sSerialNumberManometer = "";
            }
            finally
            {
                semaphoreSlimBLE.Release();
            }


        }

        /// <summary>
        /// First manometer hardware version. An empty string means absent or failed.
        /// </summary>
        public async Task ReadSP620HardwareVersion()
        {
            await semaphoreSlimBLE.WaitAsync();
            try
            {
                sHardwareVersionManometer = "";
                if (hardwareversionCharacteristicManometer != null)
                {
                    var bytes = await hardwareversionCharacteristicManometer.ReadAsync();
                    sHardwareVersionManometer = hardwareversionCharacteristicManometer?.StringValue;
                }
            }
            catch
            {
                sHardwareVersionManometer = "";
            }
            finally
            {
                semaphoreSlimBLE.Release();
            }


        }

        /// <summary>
        /// First manometer firmware version. An empty string means absent or failed.
        /// </summary>
        public async Task ReadSP620FirmwareVersion()
        {
            await semaphoreSlimBLE.WaitAsync();
            try
            {
                sFirmwareVersionManometer = "";
                if (firmwareversionCharacteristicManometer != null)
                {
                    var bytes = await firmwareversionCharacteristicManometer.ReadAsync();
                    sFirmwareVersionManometer = firmwareversionCharacteristicManometer?.StringValue;
                }
            }
            catch
            {
                sFirmwareVersionManometer = "";
            }
            finally
            {
                semaphoreSlimBLE.Release();
            }


        }

        /// <summary>
        /// The manometer's units text is stored exactly as received, without mapping to
        /// PRESSUREUNITS; mbar is used when the characteristic is absent or the read fails.
        /// ReadInformation writes the same property, so whichever runs last sets the pressure
        /// units.
        /// </summary>
        public async Task ReadManometerUnits()
        {
            await semaphoreSlimBLE.WaitAsync();
            try
            {
                sPressureUnitsCharacteristicReading = PRESSUREUNITS.MBAR.Description();
                if (unitsCharacteristicManometer != null)
                {
                    var bytes = await unitsCharacteristicManometer.ReadAsync();
                    // A null StringValue is stored as null here; it does not throw.
                    sPressureUnitsCharacteristicReading = unitsCharacteristicManometer?.StringValue;
                }
            }
            catch
            {
                sPressureUnitsCharacteristicReading = PRESSUREUNITS.MBAR.Description();
            }
            finally
            {
                semaphoreSlimBLE.Release();
            }
        }

        /// <summary>
        /// Second manometer serial number, same pattern as the first.
        /// </summary>
        public async Task ReadSP620Serial2()
        {
            await semaphoreSlimBLE.WaitAsync();
            try
            {
                sSerialNumberManometer2 = "";
                if (serialnumberCharacteristicManometer2 != null)
                {
                    await serialnumberCharacteristicManometer2.ReadAsync();
                    sSerialNumberManometer2 = serialnumberCharacteristicManometer2?.StringValue;
                }
            }
            catch
            {
                sSerialNumberManometer2 = "";
            }
            finally
            {
                semaphoreSlimBLE.Release();
            }


        }

        /// <summary>
        /// Second manometer hardware version. An empty string means absent or failed.
        /// </summary>
        public async Task ReadSP620HardwareVersion2()
        {
            await semaphoreSlimBLE.WaitAsync();
            try
            {
                sHardwareVersionManometer2 = "";
                if (hardwareversionCharacteristicManometer2 != null)
                {
                    var bytes = await hardwareversionCharacteristicManometer2.ReadAsync();
                    sHardwareVersionManometer2 = hardwareversionCharacteristicManometer2?.StringValue;
                }
            }
            catch
            {
                sHardwareVersionManometer2 = "";
            }
            finally
            {
                semaphoreSlimBLE.Release();
            }


        }

        /// <summary>
        /// Second manometer firmware version. An empty string means absent or failed.
        /// </summary>
        public async Task ReadSP620FirmwareVersion2()
        {
            await semaphoreSlimBLE.WaitAsync();
            try
            {
                sFirmwareVersionManometer2 = "";
                if (firmwareversionCharacteristicManometer2 != null)
                {
                    var bytes = await firmwareversionCharacteristicManometer2.ReadAsync();
                    sFirmwareVersionManometer2 = firmwareversionCharacteristicManometer2?.StringValue;
                }
            }
            catch
            {
                sFirmwareVersionManometer2 = "";
            }
            finally
            {
                semaphoreSlimBLE.Release();
            }
        }

        /// <summary>
        /// Second manometer units go into sPressure2UnitsCharacteristicReading, the same way
        /// ReadManometerUnits sets the first. The default is mbar.
        /// </summary>
        public async Task ReadManometer2Units()
        {
            await semaphoreSlimBLE.WaitAsync();
            try
            {
                sPressure2UnitsCharacteristicReading = PRESSUREUNITS.MBAR.Description();
                if (unitsCharacteristicManometer2 != null)
                {
                    var bytes = await unitsCharacteristicManometer2.ReadAsync();
                    sPressure2UnitsCharacteristicReading = unitsCharacteristicManometer2?.StringValue;
                }
            }
            catch
            {
                sPressure2UnitsCharacteristicReading = PRESSUREUNITS.MBAR.Description();
            }
            finally
            {
                semaphoreSlimBLE.Release();
            }
        }

        /// <summary>
        /// Unregistering and then registering the type again drops SimpleIoc's cached instance, so
        /// the next resolve builds a new view model. Cleanup then runs on this instance.
        /// </summary>
        public override void OnPopAsync(Page page)
        {
            SimpleIoc.Default.Unregister<DC710DC711ReadingViewModel>();
            SimpleIoc.Default.Register<DC710DC711ReadingViewModel>();

            //Do other Cleanup
            Cleanup();

        }


    }

}
