/*
 * Composite single-line entry with validation: a StackLayout holds a title label, then a bordered
 * frame with an optional icon beside the inner entry, then a red validation label. The control's
 * bindable properties feed the inner views through bindings whose source is the control itself,
 * and Text is two-way. Every property that can change whether the message shows (Text, IsRequired,
 * ValidationMessage and the four numeric-limit properties) calls UpdateValidation. That method
 * reads IsValidated and shows the message only when the text fails and a message is set. Title,
 * icon and message position each have their own callback that edits the child views directly.
 */
using System.Globalization;
using DorviRen.Resources.CustomRenderers;
using Plugin.InputKit.Shared;
using Xamarin.Forms;

namespace DorviRen.Controls
{
    /// <summary>
    /// A titled entry with an optional icon and a validation message. The message shows while the
    /// text breaks a rule: empty when IsRequired, not a number or out of an enabled numeric limit.
    /// ValidationPosition puts it above (Before) or below (After) the entry.
    /// </summary>
    public class OBDELIAEntry : StackLayout
    {
        #region Bindable Properties

        public static readonly BindableProperty TitleProperty =
            BindableProperty.Create(nameof(Title), typeof(string), typeof(OBDELIAEntry), string.Empty, propertyChanged: OnTitleChanged);

        /// <summary>
        /// Binds TwoWay by default, and the inner entry's TwoWay binding carries typed text back
        /// here, so OnRuleChanged runs on each change of the text.
        /// </summary>
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(OBDELIAEntry), string.Empty, BindingMode.TwoWay, propertyChanged: OnRuleChanged);

        public static readonly BindableProperty TextFontSizeProperty =
            BindableProperty.Create(nameof(TextFontSize), typeof(double), typeof(OBDELIAEntry), 14.0d);

        public static readonly BindableProperty TextColorProperty =
            BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(OBDELIAEntry), Color.Black);

        public static readonly BindableProperty IconImageProperty =
            BindableProperty.Create(nameof(IconImage), typeof(string), typeof(OBDELIAEntry), string.Empty, propertyChanged: OnIconImageChanged);

        public static readonly BindableProperty KeyboardProperty =
            BindableProperty.Create(nameof(Keyboard), typeof(Keyboard), typeof(OBDELIAEntry), Keyboard.Default);

        public static readonly BindableProperty ReturnTypeProperty =
            BindableProperty.Create(nameof(ReturnType), typeof(ReturnType), typeof(OBDELIAEntry), ReturnType.Default);

        /// <summary>
        /// The default of int.MaxValue leaves the length in effect unlimited.
        /// </summary>
        public static readonly BindableProperty MaxLengthProperty =
            BindableProperty.Create(nameof(MaxLength), typeof(int), typeof(OBDELIAEntry), int.MaxValue);

        /// <summary>
        /// Has no rule callback, so changing IsDisabled never affects validation.
        /// </summary>
        public static readonly BindableProperty IsDisabledProperty =
            BindableProperty.Create(nameof(IsDisabled), typeof(bool), typeof(OBDELIAEntry), false);

        public static readonly BindableProperty IsRequiredProperty =
            BindableProperty.Create(nameof(IsRequired), typeof(bool), typeof(OBDELIAEntry), false, propertyChanged: OnRuleChanged);

        /// <summary>
        /// Also a rule callback, because an empty message keeps the label hidden even when the text
        /// fails; setting a message can then reveal a failure that already existed.
        /// </summary>
        public static readonly BindableProperty ValidationMessageProperty =
            BindableProperty.Create(nameof(ValidationMessage), typeof(string), typeof(OBDELIAEntry), string.Empty, propertyChanged: OnRuleChanged);

        /// <summary>
        /// After matches where the constructor adds the label, so the default needs no move; the
        /// callback runs only when the value is set to something different.
        /// </summary>
        public static readonly BindableProperty ValidationPositionProperty =
            BindableProperty.Create(nameof(ValidationPosition), typeof(LabelPosition), typeof(OBDELIAEntry), LabelPosition.After, propertyChanged: OnValidationPositionChanged);

        /// <summary>
        /// The limits count only when their Enable flag is true; a MinimumNumericValue of 0 on its
        /// own checks nothing.
        /// </summary>
        public static readonly BindableProperty MinimumNumericValueEnableProperty =
            BindableProperty.Create(nameof(MinimumNumericValueEnable), typeof(bool), typeof(OBDELIAEntry), false, propertyChanged: OnRuleChanged);

        public static readonly BindableProperty MinimumNumericValueProperty =
            BindableProperty.Create(nameof(MinimumNumericValue), typeof(double), typeof(OBDELIAEntry), 0.0d, propertyChanged: OnRuleChanged);

        public static readonly BindableProperty MaximumNumericValueEnableProperty =
            BindableProperty.Create(nameof(MaximumNumericValueEnable), typeof(bool), typeof(OBDELIAEntry), false, propertyChanged: OnRuleChanged);

        public static readonly BindableProperty MaximumNumericValueProperty =
            BindableProperty.Create(nameof(MaximumNumericValue), typeof(double), typeof(OBDELIAEntry), 0.0d, propertyChanged: OnRuleChanged);

        #endregion

        #region Private Variables

        private readonly Label _lblTitle;
        private readonly Label _lblValidation;
        private readonly Image _imgIcon;
        private readonly OBDELIAEmptyEntry _entry;
        private readonly Frame _frameEntry;

        #endregion

        #region Constructors

        public OBDELIAEntry()
        {
            Spacing = 2;

            // Stays hidden until a non-empty Title arrives through OnTitleChanged.
            _lblTitle = new Label { IsVisible = false };

            _lblValidation = new Label { TextColor = Color.Red, FontSize = 12, IsVisible = false };
            // The label's text is always ValidationMessage, and only its visibility changes.
            _lblValidation.SetBinding(Label.TextProperty, new Binding(nameof(ValidationMessage), source: this));

            // Hidden until IconImage is set to a non-empty name; it is 24 by 24 and centered
            // beside the text.
            _imgIcon = new Image { IsVisible = false, WidthRequest = 24, HeightRequest = 24, VerticalOptions = LayoutOptions.Center };

            _entry = new OBDELIAEmptyEntry { HorizontalOptions = LayoutOptions.FillAndExpand, BackgroundColor = Color.Transparent };
            _entry.SetBinding(Entry.TextProperty, new Binding(nameof(Text), BindingMode.TwoWay, source: this));
            _entry.SetBinding(Entry.FontSizeProperty, new Binding(nameof(TextFontSize), source: this));
            _entry.SetBinding(Entry.TextColorProperty, new Binding(nameof(TextColor), source: this));
            _entry.SetBinding(InputView.KeyboardProperty, new Binding(nameof(Keyboard), source: this));
            _entry.SetBinding(Entry.ReturnTypeProperty, new Binding(nameof(ReturnType), source: this));
            _entry.SetBinding(InputView.MaxLengthProperty, new Binding(nameof(MaxLength), source: this));
            // IsEnabled is the inverse of IsDisabled through the converter, so the entry accepts
            // input only while IsDisabled is false.
            _entry.SetBinding(VisualElement.IsEnabledProperty, new Binding(nameof(IsDisabled), source: this, converter: new Converters.InverseBooleanValueConverter()));
            _lblTitle.SetBinding(Label.FontSizeProperty, new Binding(nameof(TextFontSize), source: this));

            // The frame's content is a horizontal row, so the icon sits left of the text. This
            // frame is also the anchor that OnValidationPositionChanged finds by index.
            _frameEntry = new Frame
            {
                Padding = new Thickness(5, 0),
                HasShadow = false,
                BorderColor = Color.Gray,
                BackgroundColor = Color.Transparent,
                Content = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Children = { _imgIcon, _entry }
                }
            };

            // Order matters: title, frame, then message. OnValidationPositionChanged relies on the
            // frame being among the Children.
            Children.Add(_lblTitle);
            Children.Add(_frameEntry);
            Children.Add(_lblValidation);

            // Sets the message's visibility from the default values once, since no callback runs
            // until a property changes.
            UpdateValidation();
        }

        #endregion

        #region Public Properties

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public double TextFontSize
        {
            get { return (double)GetValue(TextFontSizeProperty); }
            set { SetValue(TextFontSizeProperty, value); }
        }

        public Color TextColor
        {
            get { return (Color)GetValue(TextColorProperty); }
            set { SetValue(TextColorProperty, value); }
        }

        /// <summary>
        /// Name of the image shown left of the text, such as "person.png"; none when empty.
        /// </summary>
        public string IconImage
        {
            get { return (string)GetValue(IconImageProperty); }
            set { SetValue(IconImageProperty, value); }
        }

        public Keyboard Keyboard
        {
            get { return (Keyboard)GetValue(KeyboardProperty); }
            set { SetValue(KeyboardProperty, value); }
        }

        public ReturnType ReturnType
        {
            get { return (ReturnType)GetValue(ReturnTypeProperty); }
            set { SetValue(ReturnTypeProperty, value); }
        }

        public int MaxLength
        {
            get { return (int)GetValue(MaxLengthProperty); }
            set { SetValue(MaxLengthProperty, value); }
        }

        /// <summary>
        /// True shows the text read-only.
        /// </summary>
        public bool IsDisabled
        {
            get { return (bool)GetValue(IsDisabledProperty); }
            set { SetValue(IsDisabledProperty, value); }
        }

        public bool IsRequired
        {
            get { return (bool)GetValue(IsRequiredProperty); }
            set { SetValue(IsRequiredProperty, value); }
        }

        public string ValidationMessage
        {
            get { return (string)GetValue(ValidationMessageProperty); }
            set { SetValue(ValidationMessageProperty, value); }
        }

        public LabelPosition ValidationPosition
        {
            get { return (LabelPosition)GetValue(ValidationPositionProperty); }
            set { SetValue(ValidationPositionProperty, value); }
        }

        public bool MinimumNumericValueEnable
        {
            get { return (bool)GetValue(MinimumNumericValueEnableProperty); }
            set { SetValue(MinimumNumericValueEnableProperty, value); }
        }

        public double MinimumNumericValue
        {
            get { return (double)GetValue(MinimumNumericValueProperty); }
            set { SetValue(MinimumNumericValueProperty, value); }
        }

        public bool MaximumNumericValueEnable
        {
            get { return (bool)GetValue(MaximumNumericValueEnableProperty); }
            set { SetValue(MaximumNumericValueEnableProperty, value); }
        }

        public double MaximumNumericValue
        {
            get { return (double)GetValue(MaximumNumericValueProperty); }
            set { SetValue(MaximumNumericValueProperty, value); }
        }

        #endregion

        #region Internal / Private Properties

        /// <summary>
        /// False while the text breaks one of the rules; the validation message shows then.
        /// </summary>
        private bool IsValidated
        {
            get
            {
                string sText = Text;

                // Whitespace-only text counts as empty. Empty text passes unless IsRequired is
                // true, and the numeric limits are not checked on it.
                if (string.IsNullOrWhiteSpace(sText))
                {
                    return !IsRequired;
                }

                // The text must parse as a number only when a limit is enabled; otherwise any
                // non-empty text passes.
                if (MinimumNumericValueEnable || MaximumNumericValueEnable)
                {
                    // Parses with the current culture and NumberStyles.Float. Where the decimal
                    // point is ".", "1.5" and "-2e3" parse, while a group separator as in "1,000"
                    // fails and makes the text invalid.
                    if (!double.TryParse(sText, NumberStyles.Float, CultureInfo.CurrentCulture, out double dValue))
                    {
                        return false;
                    }

                    // Both bounds are inclusive. With minimum 0 and maximum 100 enabled, "0" and
                    // "100" pass, while "-1" and "100.5" fail.
                    if (MinimumNumericValueEnable && dValue < MinimumNumericValue)
                    {
                        return false;
                    }

                    if (MaximumNumericValueEnable && dValue > MaximumNumericValue)
                    {
                        return false;
                    }
                }

                return true;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Puts the cursor in the entry.
        /// </summary>
        public new bool Focus()
        {
            // Hides StackLayout's Focus with new, so it applies only when called through an
            // OBDELIAEntry reference; it returns the inner entry's result.
            return _entry.Focus();
        }

        #endregion

        #region Internal / Private Methods

        private void UpdateValidation()
        {
            // Both conditions are needed, so a failing text with an empty message shows nothing.
            // For example, IsRequired true, Text "" and message "Enter a name" make the label
            // visible.
            _lblValidation.IsVisible = !IsValidated && !string.IsNullOrEmpty(ValidationMessage);
        }

        /// <summary>
        /// Shared by seven properties. The old and new values are ignored because IsValidated
        /// rereads all of them.
        /// </summary>
        private static void OnRuleChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((OBDELIAEntry)bindable).UpdateValidation();
        }

        private static void OnTitleChanged(BindableObject bindable, object oldValue, object newValue)
        {
            OBDELIAEntry obdeliaEntry = (OBDELIAEntry)bindable;

            // A null or empty title hides the label, so no blank line takes space above the frame.
            obdeliaEntry._lblTitle.Text = (string)newValue;
            obdeliaEntry._lblTitle.IsVisible = !string.IsNullOrEmpty((string)newValue);
        }

        private static void OnIconImageChanged(BindableObject bindable, object oldValue, object newValue)
        {
            OBDELIAEntry obdeliaEntry = (OBDELIAEntry)bindable;
            string sIconImage = (string)newValue;

            // A null Source with the image hidden leaves no gap where the icon would be.
            obdeliaEntry._imgIcon.Source = string.IsNullOrEmpty(sIconImage) ? null : ImageSource.FromFile(sIconImage);
            obdeliaEntry._imgIcon.IsVisible = !string.IsNullOrEmpty(sIconImage);
        }

        /// <summary>
        /// Moves the validation message above or below the entry.
        /// </summary>
        private static void OnValidationPositionChanged(BindableObject bindable, object oldValue, object newValue)
        {
            OBDELIAEntry obdeliaEntry = (OBDELIAEntry)bindable;

            // Removing the label first makes the frame's index the same wherever the label was
            // before.
            obdeliaEntry.Children.Remove(obdeliaEntry._lblValidation);
            int iEntryIndex = obdeliaEntry.Children.IndexOf(obdeliaEntry._frameEntry);
            // Example: from [title, frame, message], the removal gives [title, frame] with the
            // frame at 1. Before inserts at 1, giving [title, message, frame], and After inserts
            // at 2, restoring the order.
            obdeliaEntry.Children.Insert((LabelPosition)newValue == LabelPosition.Before ? iEntryIndex : iEntryIndex + 1, obdeliaEntry._lblValidation);
        }

        #endregion
    }
}
