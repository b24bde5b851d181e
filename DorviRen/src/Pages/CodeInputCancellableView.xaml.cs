/*
 * Builds a pop-up style input view with a title, an info label, a text entry, a hidden red
 * validation label and Save and Cancel buttons, all styled once in the constructor from scaled
 * sizes and app resource colors. The caller passes the texts to the constructor and assigns
 * SaveButtonEventHandler and CancelButtonEventHandler; button clicks are forwarded to those
 * delegates with this view as sender. Each edit copies the entry's text into TextInputResult,
 * which is where the caller reads the typed code. Two bindable properties drive the validation
 * label, and their change callbacks write straight to the label.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorviRen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CodeInputCancellableView : BaseContentView
    {
        public bool bTorchOn = false;

        #region Declarations

        /// <summary>
        /// Called by SaveButton_Clicked with this view as sender; while it is null, Save clicks do
        /// nothing.
        /// </summary>
        public EventHandler SaveButtonEventHandler
        {
            get;
            set;
        }

        /// <summary>
        /// Called by CancelButton_Clicked in the same way; while it is null, Cancel clicks do
        /// nothing.
        /// </summary>
        public EventHandler CancelButtonEventHandler
        {
            get;
            set;
        }

        /// <summary>
        /// Latest text of the entry, refreshed on every TextChanged; it stays null until the user
        /// types, so a Save with no input gives null.
        /// </summary>
        public string TextInputResult
        {
            get;
            set;
        } = null;

        /// <summary>
        /// Two-way bindable wrapper; the property's change callback, not this setter, updates the
        /// label.
        /// </summary>
        public bool IsValidationLabelVisible
        {
            get { return (bool)GetValue(IsValidationLabelVisibleProperty); }
            set { SetValue(IsValidationLabelVisibleProperty, value); }
        }

        public static readonly BindableProperty IsValidationLabelVisibleProperty =
            BindableProperty.Create("IsValidationLabelVisible", typeof(bool), typeof(CodeInputCancellableView), false, BindingMode.TwoWay, propertyChanged: (bindable, value, newValue) => {
                // Mirrors the new bool onto the label's visibility; the callback only runs when
                // the value actually changes.
                if ((bool)newValue)
                {
                    ((CodeInputCancellableView)bindable).ValidationLabel.IsVisible = true;
                }
                else
                {
                    ((CodeInputCancellableView)bindable).ValidationLabel.IsVisible = false;
                }
                });

        public string sValidationLabelText
        {
            get { return (string)GetValue(sValidationLabelTextProperty); }
            set { SetValue(sValidationLabelTextProperty, value); }
        }

        /// <summary>
        /// Its default is an empty string, and its callback copies each new value into the label.
        /// The constructor writes ValidationLabel.Text directly, so this property keeps returning
        /// the empty string until it is set.
        /// </summary>
        public static readonly BindableProperty sValidationLabelTextProperty =
            BindableProperty.Create("sValidationLabelText", typeof(string), typeof(CodeInputCancellableView), "", BindingMode.TwoWay, propertyChanged: (bindable, value, newValue) => {
                ((CodeInputCancellableView)bindable).ValidationLabel.Text = (string)newValue;
            });

        /// <summary>
        /// Each sizing getter is computed through App.ScaleSize on every read, but the constructor
        /// reads each one only once, so later scaling changes do not restyle controls already
        /// built.
        /// </summary>
        public int iTitleTextFontSize
        {
            get
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    return App.ScaleSize(12);
                }
                else
                {
                    return App.ScaleSize(12);
                }
            }
        }
        public int iEntryFontSize
        {
            get
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    return App.ScaleSize(30);
                }
                else
                {
                    return App.ScaleSize(30);
                }
            }

        }
        public int iInfoTextFontSize
        {
            get
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    return App.ScaleSize(10);
                }
                else
                {
                    return App.ScaleSize(10);
                }
            }
        }
        public int iValidationTextFontSize
        {
            get
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    return App.ScaleSize(10);
                }
                else
                {
                    return App.ScaleSize(10);
                }
            }
        }
        public int iButtonTextFontSize
        {
            get
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    return App.ScaleSize(10);
                }
                else
                {
                    return App.ScaleSize(10);
                }
            }
        }

        /// <summary>
        /// Thickness takes left, top, right, bottom, so this gives 10 scaled units on three sides
        /// and none at the bottom.
        /// </summary>
        public Thickness paddingMainGrid
        {
            get
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    return new Thickness(App.ScaleSize(10), App.ScaleSize(10), App.ScaleSize(10), App.ScaleSize(0));
                }
                else
                {
                    return new Thickness(App.ScaleSize(10), App.ScaleSize(10), App.ScaleSize(10), App.ScaleSize(0));
                }
            }
        }
        /// <summary>
        /// Scaled 20-unit margins left and right only, with none above or below.
        /// </summary>
        public Thickness marginMainGrid
        {
            get
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    return new Thickness(App.ScaleSize(20), App.ScaleSize(0), App.ScaleSize(20), App.ScaleSize(0));
                }
                else
                {
                    return new Thickness(App.ScaleSize(20), App.ScaleSize(0), App.ScaleSize(20), App.ScaleSize(0));
                }
            }
        }
        public int iMargin
        {
            get
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    return App.ScaleSize(4);
                }
                else
                {
                    return App.ScaleSize(4);
                }
            }
        }
        public int iPadding
        {
            get
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    return App.ScaleSize(15);
                }
                else
                {
                    return App.ScaleSize(15);
                }
            }
        }
        public int iCornerRadius
        {
            get
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    return App.ScaleSize(15);
                }
                else
                {
                    return App.ScaleSize(15);
                }
            }
        }
        public int iBorderWidth
        {
            get
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    return App.ScaleSize(1);
                }
                else
                {
                    return App.ScaleSize(1);
                }
            }
        }

        /// <summary>
        /// Read once in the constructor for Frame.BackgroundColor, so a value set afterwards is
        /// stored but does not recolor the frame.
        /// </summary>
        Color _clrBkGround = Utilities.Helpers.AppResources.OBDELIABackgroundColor();
        public Color clrBkGround
        {
            get
            {
                return _clrBkGround;
            }
            set
            {
                if (_clrBkGround != value)
                {
                    _clrBkGround = value;
                }
            }
        }

        /// <summary>
        /// Like the background, this is copied to the labels only during construction, so later
        /// changes are stored but not shown.
        /// </summary>
        Color _clrText = Color.Black;
        public Color clrText
        {
            get
            {
                return _clrText;
            }
            set
            {
                if (_clrText != value)
                {
                    _clrText = value;
                }
            }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// The named controls exist only after InitializeComponent runs, so every styling step must
        /// come after it. Event subscriptions come last, after all the styling.
        /// </summary>
        public CodeInputCancellableView(string titleText, string infoText, string saveButtonText, string cancelButtonText, string validationText)
        {
            InitializeComponent();

            // False equals the property's default, so its change callback does not fire here; the
            // label is hidden explicitly a few lines below instead.
            IsValidationLabelVisible = false;

            Frame.BackgroundColor = clrBkGround;
            Frame.Margin = marginMainGrid;
            Frame.Padding = paddingMainGrid;

            TitleLabel.Text = titleText;
            TitleLabel.TextColor = clrText;
            TitleLabel.FontSize = iTitleTextFontSize;

            InputEntry.BackgroundColor = Utilities.Helpers.AppResources.OBDELIAThemeColor();
            InputEntry.FontSize = iEntryFontSize;

            InfoLabel.Text = infoText;
            InfoLabel.TextColor = clrText;
            InfoLabel.FontSize = iInfoTextFontSize;

            // Sets the label directly rather than through sValidationLabelText, so binding that
            // property later replaces this text.
            ValidationLabel.Text = validationText;
            ValidationLabel.TextColor = Color.Red;
            ValidationLabel.FontSize = iValidationTextFontSize;
            ValidationLabel.IsVisible = false;

            SaveButton.Text = saveButtonText;
            SaveButton.Margin = iMargin;
            SaveButton.Padding = iPadding;
            SaveButton.CornerRadius = iCornerRadius;
            SaveButton.BorderWidth = iBorderWidth;
            SaveButton.BackgroundColor = Utilities.Helpers.AppResources.OBDELIAThemeColor();
            SaveButton.FontSize = iButtonTextFontSize;

            CancelButton.Text = cancelButtonText;
            CancelButton.Margin = iMargin;
            CancelButton.Padding = iPadding;
            CancelButton.CornerRadius = iCornerRadius;
            CancelButton.BorderWidth = iBorderWidth;
            CancelButton.BackgroundColor = Utilities.Helpers.AppResources.OBDELIAThemeColor();
            CancelButton.FontSize = iButtonTextFontSize;

            // Subscribed once for the view's lifetime; nothing here detaches them.
            SaveButton.Clicked += SaveButton_Clicked;
            CancelButton.Clicked += CancelButton_Clicked;
            InputEntry.TextChanged += InputEntry_TextChanged;
        }

        #endregion

        /// <summary>
        /// Puts focus in the entry when the view appears, so the user can type without tapping it
        /// first.
        /// </summary>
        public override void OnAppearing()
        {
            InputEntry.Focus();
        }

        #region Handlers

        /// <summary>
        /// Passes this view rather than the button as sender, so the subscriber can cast sender and
        /// read TextInputResult.
        /// </summary>
        void SaveButton_Clicked(object sender, EventArgs e)
        {
            SaveButtonEventHandler?.Invoke(this, e);
        }

        void CancelButton_Clicked(object sender, EventArgs e)
        {
            CancelButtonEventHandler?.Invoke(this, e);
        }

        /// <summary>
        /// Reads InputEntry.Text, which after the change holds the same value as the event's new
        /// text; clearing the entry therefore stores whatever the entry then reports, not the
        /// previous input.
        /// </summary>
        void InputEntry_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextInputResult = InputEntry.Text;
        }

        #endregion
    }
}
