/*
 * Holds the state of one reusable alert popup: title, message, link text, button text, colours, an
 * auto-close duration and a visibility flag. Its setters raise change notices only when a value
 * differs. Callers such as the About page fill it through the Set methods and then push a popup
 * page. The appearing and disappearing animation hooks keep bVisible in step and arm the
 * auto-close timer. Closing goes through OnBackButtonClicked, which is reached from the close
 * command, the timer, or a "CloseAlertPage" Messenger string. It may send "RestartPump" before
 * popping the top popup.
 */
using System;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using Xamarin.Forms;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;

namespace DorviRen.ViewModels
{
    public class AlertPageViewModel : BaseViewModel
    {
        #region Member Variables
        /// <summary>
        /// These defaults apply only at construction. Later values persist between alerts on the
        /// same instance, so a caller that skips a Set method inherits the previous alert's value.
        /// </summary>
        private bool _bCloseButtonVisible = true;
        private string _sTitleText = "";
        private string _sMessageText = "";
        private string _sHyperLinkText = "";
        private string _sBackButtonText = "OK";
        private int _iDurationMs = 2500;
        private Color _clrBkGround = Color.Red;
        private Color _clrText = Color.White;
        private Color _clrHyperLinkText = Color.Blue;

        private DorviRen.Resources.Enums.ALERTPAGETYPE _enumAlertType;
        private bool _bEnableHyperLinkTest;
        private bool _bVisible;
        /// <summary>
        /// Counts OnAppearingAnimationBegin calls. Each auto-close timer remembers the count it
        /// started with and acts only if no newer appearance has happened since.
        /// </summary>
        private int _iTimerGeneration;
        /// <summary>
        /// When true, the next close sends "RestartPump" through the Messenger.
        /// OnDisappearingAnimationBegin resets it, so it applies to one close only.
        /// </summary>
        public bool bRestartPumpAfterClose;
        #endregion Member Variables

        public AlertPageViewModel() : base()
        {
            bVisible = false;
            bRestartPumpAfterClose = false;

            // Every string message sent through the default Messenger reaches this handler, but
            // only "CloseAlertPage" closes the alert.
            Messenger.Default.Register<string>(this, message =>
            {
                if (message == "CloseAlertPage")
                {
                    OnBackButtonClicked();
                }
                return;
            }
            );
        }

        #region Getters/Setters
        #region Page UI Settings
        /// <summary>
        /// Each size getter scales a fixed base value through App.ScaleSize, with the same result
        /// on every platform.
        /// </summary>
        public int iTitleTextFontSize
        {
            get
            {
                var tempIsiOS = Device.RuntimePlatform == "iOS";
                return (App.ScaleSize(16));
            }
        }
        public int iMessageTextFontSize
        {
            get
            {
                var tempIsiOS = Device.RuntimePlatform == "iOS";
                return (App.ScaleSize(12));
            }
        }
        public int iBackButtonTextFontSize
        {
            get
            {
                var tempIsiOS = Device.RuntimePlatform == "iOS";
                return (App.ScaleSize(12));
            }
        }
        public int iMargin
        {
            get
            {
                var tempIsiOS = Device.RuntimePlatform == "iOS";
                return (App.ScaleSize(4));
            }
        }
        public int iPadding
        {
            get
            {
                var tempIsiOS = Device.RuntimePlatform == "iOS";
                return (App.ScaleSize(15));
            }
        }
        public int iCornerRadius
        {
            get
            {
                var tempIsiOS = Device.RuntimePlatform == "iOS";
                return (App.ScaleSize(15));
            }
        }
        public int iBorderWidth
        {
            get
            {
                var tempIsiOS = Device.RuntimePlatform == "iOS";
                return (App.ScaleSize(1));
            }
        }
        #endregion Page UI Settings

        #region Page Controls
        public DorviRen.Resources.Enums.ALERTPAGETYPE enumAlertType
        {
            get { return _enumAlertType; }
            set
            {
                // The field changes without a notice of its own, but the side effects below run on
                // every assignment, even of the same value. INITPURGE hides the close button and
                // every other type shows it.
                if (_enumAlertType != value) { _enumAlertType = value; }

                if (_enumAlertType == DorviRen.Resources.Enums.ALERTPAGETYPE.INITPURGE)
                {
                    bCloseButtonVisible = false;
                }
                else
                {
                    bCloseButtonVisible = true;
                }

                // The link is disabled on each type assignment, so a caller that wants it enabled
                // must set bEnableHyperLinkTest after setting the type.
                bEnableHyperLinkTest = false;
            }
        }
        public Boolean bCloseButtonVisible
        {
            get { return _bCloseButtonVisible; }
            set
            {
                if (_bCloseButtonVisible != value) { _bCloseButtonVisible = value; RaisePropertyChanged(() => bCloseButtonVisible); }
            }
        }
        public String sTitleText
        {
            get { return _sTitleText; }
            set
            {
                if (_sTitleText != value) { _sTitleText = value; RaisePropertyChanged(() => sTitleText); }
            }
        }
        public String sMessageText
        {
            get { return _sMessageText; }
            set
            {
                if (_sMessageText != value) { _sMessageText = value; RaisePropertyChanged(() => sMessageText); }
            }
        }
        public Boolean bEnableHyperLinkTest
        {
            get { return _bEnableHyperLinkTest; }
            set
            {
                if (_bEnableHyperLinkTest != value) { _bEnableHyperLinkTest = value; RaisePropertyChanged(() => bEnableHyperLinkTest); }
            }
        }
        public String sHyperLinkText
        {
            get { return _sHyperLinkText; }
            set
            {
                if (_sHyperLinkText != value) { _sHyperLinkText = value; RaisePropertyChanged(() => sHyperLinkText); }
            }
        }
        public ICommand HyperLinkTextClickCommand
        {
            get
            {
                return new Command(delegate ()
                {
                    _ = Browser.OpenAsync(new Uri(String.Format("https://" + sHyperLinkText)));
                });
            }
        }
        public String sBackButtonText
        {
            get { return _sBackButtonText; }
            set
            {
                if (_sBackButtonText != value) { _sBackButtonText = value; RaisePropertyChanged(() => sBackButtonText); }
            }
        }
        public int iDurationMs
        {
            get { return _iDurationMs; }
            set
            {
                if (_iDurationMs != value) { _iDurationMs = value; RaisePropertyChanged(() => iDurationMs); }
            }
        }
        public Xamarin.Forms.Color clrBkGround
        {
            get { return _clrBkGround; }
            set
            {
                if (_clrBkGround != value) { _clrBkGround = value; RaisePropertyChanged(() => clrBkGround); }
            }
        }
        public Xamarin.Forms.Color clrText
        {
            get { return _clrText; }
            set
            {
                if (_clrText != value) { _clrText = value; RaisePropertyChanged(() => clrText); }
            }
        }
        public Xamarin.Forms.Color clrHyperLinkText
        {
            get { return _clrHyperLinkText; }
            set
            {
                if (_clrHyperLinkText != value) { _clrHyperLinkText = value; RaisePropertyChanged(() => clrHyperLinkText); }
            }
        }
        /// <summary>
        /// Set by the appearing and disappearing hooks and by callers before a push. The About page
        /// reads it to avoid stacking a second alert.
        /// </summary>
        public bool bVisible
        {
            get { return _bVisible; }
            set
            {
                if (_bVisible != value) { _bVisible = value; RaisePropertyChanged(() => bVisible); }
            }
        }
        #endregion Page Controls
        #endregion Getters/Setters

        #region Action Events
        public override void OnPopAsync(Page page)
        {
            // Drops the cached instance so the container builds a new one on the next request,
            // then cleans up this one.
            SimpleIoc.Default.Unregister<AlertPageViewModel>();
            SimpleIoc.Default.Register<AlertPageViewModel>();
            Cleanup();
        }

        /// <summary>
        /// Marks the alert visible and, if a duration is set, arms a one-shot timer to close it. A
        /// manual close before then leaves the timer running, but it then closes nothing.
        /// </summary>
        public void OnAppearingAnimationBegin()
        {
            bVisible = true;
            // Pre-increment gives this appearance a new number. A later appearance bumps it again,
            // so an older timer finds a mismatch and leaves the newer alert open.
            int iGeneration = ++_iTimerGeneration;

            // A zero duration arms no timer, so the alert stays until closed by the button or a
            // "CloseAlertPage" message.
            if (iDurationMs != 0)
            {
                Device.StartTimer(TimeSpan.FromMilliseconds(iDurationMs), () =>
                {
                    if (iGeneration == _iTimerGeneration && bVisible)
                    {
                        OnBackButtonClicked();
                    }
                    // Returning false stops the timer after its single tick.
                    return false;
                });
            }
        }
        public void OnDisappearingAnimationBegin()
        {
            bVisible = false;
            // Clearing the flag here limits a requested pump restart to the close that triggered
            // this disappearance.
            bRestartPumpAfterClose = false;
        }

        public void SetTitleText(String asTitleText)
        {
            sTitleText = asTitleText;
        }
        public void SetMessageText(String asMessageText)
        {
            sMessageText = asMessageText;
        }
        public void SetHyperLinkText(String asHyperLinkText)
        {
            sHyperLinkText = asHyperLinkText;
        }
        public void SetDuration(int aiDurationMs)
        {
            iDurationMs = aiDurationMs;
        }
        public void SetBackgroundColor(Color aclrBkGround)
        {
            clrBkGround = aclrBkGround;
        }
        public void SetTextColor(Color aclrText)
        {
            clrText = aclrText;
        }

        public RelayCommand OnCloseClicked
        {
            get
            {
                // A new RelayCommand is built on every read; it sends the close button through the
                // same path as the timer and the message.
                return new RelayCommand(() =>
                {
                    OnBackButtonClicked();
                });
            }
        }

        public override void OnBackButtonClicked()
        {
            base.OnBackButtonClicked();

            // The flag is read before the pop is started; the disappearing hook clears it
            // afterwards.
            if (bRestartPumpAfterClose == true)
            {
                Messenger.Default.Send("RestartPump");
            }

            try
            {
                // The pop task is discarded, so the empty catch only sees an exception raised
                // before the call returns.
                _ = PopupNavigation.Instance.PopAsync(true);
            }
            catch { }
        }
        #endregion Action Events
    }
}
