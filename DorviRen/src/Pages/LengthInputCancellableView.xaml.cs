/*
 * A Xamarin.Forms view that asks for a length, shows it with two decimals in the unit currently
 * chosen in App.SettingsData, and reports Save or Cancel through two public delegates. The
 * constructor styles every control and converts the given centimetres into display units. Tapping
 * the units steps the shared unit setting to the next one and re-expresses the entry in it.
 * TextInputResult follows the entry text throughout, so a Save handler can read the typed value
 * from the sender.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorviRen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LengthInputCancellableView : BaseContentView
    {
        #region Event Handlers

        /// <summary>
        /// Invoked with this view as sender; assigning with = replaces any earlier handler, and
        /// with none set a click does nothing.
        /// </summary>
        public EventHandler SaveButtonEventHandler { get; set; }
        public EventHandler CancelButtonEventHandler { get; set; }

        #endregion

        #region Bindable Properties

        /// <summary>
        /// The callback only mirrors the value onto ValidationLabel.IsVisible, so showing or hiding
        /// the message goes through this property.
        /// </summary>
        public static readonly BindableProperty IsValidationLabelVisibleProperty = BindableProperty.Create("IsValidationLabelVisible", typeof(bool), typeof(LengthInputCancellableView),
            defaultValue: false,
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: (bindable, value, newValue) =>
            {
                if((bool)newValue)
                {
                    ((LengthInputCancellableView)bindable).ValidationLabel.IsVisible = true;
                }
                else
                {
                    ((LengthInputCancellableView)bindable).ValidationLabel.IsVisible = false;
                }
            });
        /// <summary>
        /// The callback copies new text onto ValidationLabel, but the constructor writes the label
        /// directly, so this property stays "" until something sets it.
        /// </summary>
        public static readonly BindableProperty sValidationLabelTextProperty = BindableProperty.Create("sValidationLabelText", typeof(string), typeof(LengthInputCancellableView), defaultValue: "", defaultBindingMode: BindingMode.TwoWay, propertyChanged: (bindable, value, newValue) => { ((LengthInputCancellableView)bindable).ValidationLabel.Text = (string)newValue; });

        #endregion

        #region Public Results

        /// <summary>
        /// Raw entry text in the current display unit, not centimetres and not parsed; it is only
        /// copied from the entry and never validated here.
        /// </summary>
        public string TextInputResult { get; set; }

        #endregion

        #region Properties
        
        public bool IsValidationLabelVisible { get { return (bool)GetValue(IsValidationLabelVisibleProperty); } set { SetValue(IsValidationLabelVisibleProperty, value); } }
        public string sValidationLabelText { get { return (string)GetValue(sValidationLabelTextProperty); } set { SetValue(sValidationLabelTextProperty, value); } }

        /// <summary>
        /// Each size below is passed through App.ScaleSize, with the same base value on every
        /// platform.
        /// </summary>
        public int iTitleTextFontSize { get { if (Device.RuntimePlatform == Device.iOS) return App.ScaleSize(12); else return App.ScaleSize(12); } }
        public int iEntryFontSize { get { if (Device.RuntimePlatform == Device.iOS) return App.ScaleSize(30); else return App.ScaleSize(30); } }
        public int iValidationTextFontSize { get { if (Device.RuntimePlatform == Device.iOS) return App.ScaleSize(10); else return App.ScaleSize(10); } }
        public int iButtonTextFontSize { get { if (Device.RuntimePlatform == Device.iOS) return App.ScaleSize(10); else return App.ScaleSize(10); } }

        public Thickness paddingMainGrid
        {
            get
            {
                if (Device.RuntimePlatform == Device.iOS)
                    return new Thickness(App.ScaleSize(10), App.ScaleSize(10), App.ScaleSize(10), App.ScaleSize(0));
                else
                    return new Thickness(App.ScaleSize(10), App.ScaleSize(10), App.ScaleSize(10), App.ScaleSize(0));
            }
        }
        public Thickness marginMainGrid
        {
            get
            {
                if (Device.RuntimePlatform == Device.iOS)
                    return new Thickness(App.ScaleSize(20), App.ScaleSize(0), App.ScaleSize(20), App.ScaleSize(0));
                else
                    return new Thickness(App.ScaleSize(20), App.ScaleSize(0), App.ScaleSize(20), App.ScaleSize(0));
            }
        }
        public int iMargin { get { if (Device.RuntimePlatform == Device.iOS) return App.ScaleSize(4); else return App.ScaleSize(4); } }
        public int iPadding { get { if (Device.RuntimePlatform == Device.iOS) return App.ScaleSize(15); else return App.ScaleSize(15); } }
        public int iCornerRadius { get { if (Device.RuntimePlatform == Device.iOS) return App.ScaleSize(15); else return App.ScaleSize(15); } }
        public int iBorderWidth { get { if (Device.RuntimePlatform == Device.iOS) return App.ScaleSize(1); else return App.ScaleSize(1); } }
        /// <summary>
        /// Read only by the constructor, so setting clrBkGround or clrText afterwards does not
        /// restyle controls already built.
        /// </summary>
        Color _clrBkGround = DorviRen.Utilities.Helpers.AppResources.OBDELIABackgroundColor();
        public Color clrBkGround { get { return _clrBkGround; } set { if (_clrBkGround != value) { _clrBkGround = value; } } }
        Color _clrText = Color.Black;
        public Color clrText { get { return _clrText; } set { if (_clrText != value) { _clrText = value; } } }
        /// <summary>
        /// The unrounded length in centimetres behind the entry text, while that text is not edited.
        /// </summary>
        double dLengthCM;

        #endregion

        #region Constructors

        public LengthInputCancellableView(string asTitleText, double adLengthCM,
                                          string asSaveButtonText, string asCancelButtonText, string asValidationText)
        {
            InitializeComponent();

            IsValidationLabelVisible = false;

            Frame.BackgroundColor = clrBkGround;
            Frame.Margin = marginMainGrid;
            Frame.Padding = paddingMainGrid;
            TitleLabel.Text = asTitleText;
            TitleLabel.TextColor = clrText;
            TitleLabel.FontSize = iTitleTextFontSize;

            InputEntry.BackgroundColor = DorviRen.Utilities.Helpers.AppResources.OBDELIAThemeColor();
            InputEntry.FontSize = iEntryFontSize;

            dLengthCM = adLengthCM;
            // Example: with a multiplier of 0.01, 123.456 cm becomes 1.23456 and shows as "1.23";
            // dLengthCM keeps the unrounded 123.456.
            double ldLengthInUnits = adLengthCM * App.SettingsData.fLengthUnitsMultiplierFromCM;
            InputEntry.Text = ldLengthInUnits.ToString("F2");
            this.TextInputResult = InputEntry.Text;

            UnitsButton.Text = App.SettingsData.sLengthUnits;
            UnitsButton.Margin = iMargin;
            UnitsButton.Padding = iPadding;
            UnitsButton.CornerRadius = iCornerRadius;
            UnitsButton.BorderWidth = iBorderWidth;
            UnitsButton.BackgroundColor = DorviRen.Utilities.Helpers.AppResources.OBDELIAThemeColor();
            UnitsButton.FontSize = iButtonTextFontSize;

            ValidationLabel.Text = asValidationText;
            ValidationLabel.TextColor = Color.Red;
            ValidationLabel.FontSize = iValidationTextFontSize;
            ValidationLabel.IsVisible = false;

            SaveButton.Text = asSaveButtonText;
            SaveButton.Margin = iMargin;
            SaveButton.Padding = iPadding;
            SaveButton.CornerRadius = iCornerRadius;
            SaveButton.BorderWidth = iBorderWidth;
            SaveButton.BackgroundColor = DorviRen.Utilities.Helpers.AppResources.OBDELIAThemeColor();
            SaveButton.FontSize = iButtonTextFontSize;

            CancelButton.Text = asCancelButtonText;
            CancelButton.Margin = iMargin;
            CancelButton.Padding = iPadding;
            CancelButton.CornerRadius = iCornerRadius;
            CancelButton.BorderWidth = iBorderWidth;
            CancelButton.BackgroundColor = DorviRen.Utilities.Helpers.AppResources.OBDELIAThemeColor();
            CancelButton.FontSize = iButtonTextFontSize;

            // EventHandlers

            this.SaveButton.Clicked += SaveButton_Clicked;
            this.CancelButton.Clicked += CancelButton_Clicked;
            this.InputEntry.TextChanged += InputEntry_TextChanged;
        }

        #endregion

        #region Appearing/Disappearing

        public override void OnAppearing()
        {
            // Focuses the entry when the view appears, so typing can start without a tap.
            this.InputEntry.Focus();
        }

        #endregion

        #region Event Handling

        /// <summary>
        /// Forwards the click with this view as sender, letting the handler read TextInputResult.
        /// </summary>
        void SaveButton_Clicked(object sender, EventArgs e)
        {
            SaveButtonEventHandler?.Invoke(this, e);
        }

        void CancelButton_Clicked(object sender, EventArgs e)
        {
            CancelButtonEventHandler?.Invoke(this, e);
        }

        void InputEntry_TextChanged(object sender, TextChangedEventArgs e)
        {
            this.TextInputResult = InputEntry.Text;
        }

        /// <summary>
        /// Advances the unit stored in the shared App.SettingsData, so the change outlives this
        /// view and is seen wherever those settings are read.
        /// </summary>
        void OnUnitsTapGestureRecognizerTapped(object sender, EventArgs args)
        {
            int iNUnits = Enum.GetNames(typeof(DorviRen.Resources.Enums.LENGTHUNITS)).Length;
            // Captured before UpdateLengthUnits changes it, because edited text must be converted
            // back to centimetres using the unit it was typed in.
            double ldOldMultiplier = App.SettingsData.fLengthUnitsMultiplierFromCM;
            App.SettingsData.iLengthUnits = App.SettingsData.iLengthUnits + 1;
            // Wraps past the last enum value: with three names, index 2 becomes 3, which is >= 3,
            // so the unit resets to CM.
            if ((int)App.SettingsData.iLengthUnits >= iNUnits)
                App.SettingsData.iLengthUnits = DorviRen.Resources.Enums.LENGTHUNITS.CM;
            App.SettingsData.UpdateLengthUnits();
            UnitsButton.Text = App.SettingsData.sLengthUnits;
            // Edited text is converted from what it shows, unedited text from the unrounded
            // length, so stepping round the units does not round the length away.
            double ldLength;
            // Text that still equals the stored length formatted in the old unit counts as
            // unedited. Example: dLengthCM 10 with old multiplier 0.5 gives "5.00"; if the user
            // typed "6", it parses to 6 and dLengthCM becomes 12.
            if (InputEntry.Text != (dLengthCM * ldOldMultiplier).ToString("F2"))
            {
                // Unparsable text ends the handler here, leaving the entry text as typed and
                // dLengthCM unchanged.
                if (!double.TryParse(InputEntry.Text, out ldLength))
                    return;
                dLengthCM = ldLength / ldOldMultiplier;
            }
            // Continuing the example with a new multiplier of 2, 12 cm shows as "24.00"; setting
            // Text raises TextChanged, which refreshes TextInputResult.
            InputEntry.Text = (dLengthCM * App.SettingsData.fLengthUnitsMultiplierFromCM).ToString("F2");
        }

        #endregion
    }
}
