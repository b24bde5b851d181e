/*
 * Composite multi-line editor: a StackLayout holds a title label, a gray-bordered frame around the
 * inner editor, and a red "Required" note, in that order. The control's own bindable properties
 * feed the inner views through bindings whose source is the control itself, and Text is bound both
 * ways. Two static callbacks keep the labels current: one shows the title only when it is
 * non-empty, and the other shows the note while IsRequired is true and Text is empty or
 * whitespace.
 */
using DorviRen.Resources.CustomRenderers;
using Xamarin.Forms;

namespace DorviRen.Controls
{
    /// <summary>
    /// A titled editor for text over several lines; it grows with its text. When IsRequired, a
    /// "Required" note shows under it while it is empty.
    /// </summary>
    public class OBDELIAEditor : StackLayout
    {
        #region Bindable Properties

        public static readonly BindableProperty TitleProperty =
            BindableProperty.Create(nameof(Title), typeof(string), typeof(OBDELIAEditor), string.Empty, propertyChanged: OnTitleChanged);

        /// <summary>
        /// Binds TwoWay by default, so text typed into the inner editor comes back through the
        /// constructor's TwoWay binding and reaches whatever Text is bound to on the page.
        /// </summary>
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(OBDELIAEditor), string.Empty, BindingMode.TwoWay, propertyChanged: OnRuleChanged);

        public static readonly BindableProperty TextFontSizeProperty =
            BindableProperty.Create(nameof(TextFontSize), typeof(double), typeof(OBDELIAEditor), 14.0d);

        public static readonly BindableProperty KeyboardProperty =
            BindableProperty.Create(nameof(Keyboard), typeof(Keyboard), typeof(OBDELIAEditor), Keyboard.Default);

        public static readonly BindableProperty IsRequiredProperty =
            BindableProperty.Create(nameof(IsRequired), typeof(bool), typeof(OBDELIAEditor), false, propertyChanged: OnRuleChanged);

        #endregion

        #region Private Variables

        private readonly Label _lblTitle;
        private readonly Label _lblRequired;
        private readonly OBDELIAEmptyEditor _editor;

        #endregion

        #region Constructors

        public OBDELIAEditor()
        {
            Spacing = 2;

            _lblTitle = new Label { IsVisible = false };
            // The title uses the same font size as the text, following TextFontSize.
            _lblTitle.SetBinding(Label.FontSizeProperty, new Binding(nameof(TextFontSize), source: this));

            // TextChanges makes the editor resize to its text as lines are added or removed.
            _editor = new OBDELIAEmptyEditor
            {
                AutoSize = EditorAutoSizeOption.TextChanges,
                BackgroundColor = Color.Transparent,
                TextColor = Color.Black
            };
            _editor.SetBinding(Editor.TextProperty, new Binding(nameof(Text), BindingMode.TwoWay, source: this));
            _editor.SetBinding(Editor.FontSizeProperty, new Binding(nameof(TextFontSize), source: this));
            _editor.SetBinding(InputView.KeyboardProperty, new Binding(nameof(Keyboard), source: this));

            // Starts hidden, and only OnRuleChanged shows it, so it stays hidden until Text or
            // IsRequired changes.
            _lblRequired = new Label { Text = "Required", TextColor = Color.Red, FontSize = 12, IsVisible = false };

            Children.Add(_lblTitle);
            Children.Add(new Frame
            {
                Padding = new Thickness(5, 0),
                HasShadow = false,
                BorderColor = Color.Gray,
                BackgroundColor = Color.Transparent,
                Content = _editor
            });
            Children.Add(_lblRequired);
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

        public Keyboard Keyboard
        {
            get { return (Keyboard)GetValue(KeyboardProperty); }
            set { SetValue(KeyboardProperty, value); }
        }

        public bool IsRequired
        {
            get { return (bool)GetValue(IsRequiredProperty); }
            set { SetValue(IsRequiredProperty, value); }
        }

        #endregion

        #region Internal / Private Methods

        private static void OnRuleChanged(BindableObject bindable, object oldValue, object newValue)
        {
            OBDELIAEditor obdeliaEditor = (OBDELIAEditor)bindable;

            // For example, with IsRequired true, a Text of "" or "   " shows the note and typing
            // "a" hides it. With IsRequired false the note is hidden whatever the text.
            obdeliaEditor._lblRequired.IsVisible = obdeliaEditor.IsRequired && string.IsNullOrWhiteSpace(obdeliaEditor.Text);
        }

        private static void OnTitleChanged(BindableObject bindable, object oldValue, object newValue)
        {
            OBDELIAEditor obdeliaEditor = (OBDELIAEditor)bindable;

            obdeliaEditor._lblTitle.Text = (string)newValue;
            // A null or empty title hides the label, so no blank line takes space above the frame.
            obdeliaEditor._lblTitle.IsVisible = !string.IsNullOrEmpty((string)newValue);
        }

        #endregion
    }
}
