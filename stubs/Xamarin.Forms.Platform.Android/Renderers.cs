// Stand-in for the renderers of the Android platform assembly of Xamarin.Forms that the 002 files derive from:
// each makes its native control and shows the element's text in it.
using System;
using System.ComponentModel;
using AButton = Android.Widget.Button;
using AContext = Android.Content.Context;
using AEditText = Android.Widget.EditText;
using ATextView = Android.Widget.TextView;
using AView = Android.Views.View;

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>
    /// A Button as an Android button showing its Text.
    /// </summary>
    public class ButtonRenderer : ViewRenderer<Button, AButton>
    {
        #region Constructors
        public ButtonRenderer(AContext context) : base(context)
        {
        }
        #endregion

        #region Protected Methods
        protected override void OnElementChanged(ElementChangedEventArgs<Button> e)
        {
            base.OnElementChanged(e);

            if (e.NewElement != null)
            {
                if (Control == null)
                {
                    SetNativeControl(new AButton(Context));
                }
                // Only Text reaches the native button here; text colour, font and the other Button
                // properties that Xamarin.Forms applies are left as they are.
                Control.Text = Element.Text;
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (e.PropertyName == Button.TextProperty.PropertyName)
            {
                Control.Text = Element.Text;
            }
        }
        #endregion
    }

    /// <summary>
    /// A Label as a text view showing its Text (or its formatted text's spans).
    /// </summary>
    public class LabelRenderer : ViewRenderer<Label, ATextView>
    {
        #region Constructors
        public LabelRenderer(AContext context) : base(context)
        {
        }
        #endregion

        #region Protected Methods
        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            base.OnElementChanged(e);

            if (e.NewElement != null)
            {
                if (Control == null)
                {
                    SetNativeControl(new ATextView(Context));
                }
                UpdateText();
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (e.PropertyName == Label.TextProperty.PropertyName || e.PropertyName == Label.FormattedTextProperty.PropertyName)
            {
                UpdateText();
            }
        }
        #endregion

        #region Internal / Private Methods
        void UpdateText()
        {
            // Spans become plain joined text with no colour or font of their own, unlike
            // Xamarin.Forms, which builds styled text from each span.
            Control.Text = Element.FormattedText != null ? Element.FormattedText.ToString() : Element.Text;
        }
        #endregion
    }

    /// <summary>
    /// An Entry as an edit text showing its Text.
    /// </summary>
    public class EntryRenderer : ViewRenderer<Entry, AEditText>
    {
        #region Constructors
        public EntryRenderer(AContext context) : base(context)
        {
        }
        #endregion

        #region Protected Methods
        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);

            if (e.NewElement != null)
            {
                if (Control == null)
                {
                    SetNativeControl(new AEditText(Context));
                }
                Control.Text = Element.Text;
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (e.PropertyName == Entry.TextProperty.PropertyName)
            {
                Control.Text = Element.Text;
            }
        }
        #endregion
    }

    /// <summary>
    /// An Editor as an edit text showing its Text.
    /// </summary>
    public class EditorRenderer : ViewRenderer<Editor, AEditText>
    {
        #region Constructors
        public EditorRenderer(AContext context) : base(context)
        {
        }
        #endregion

        #region Protected Methods
        protected override void OnElementChanged(ElementChangedEventArgs<Editor> e)
        {
            base.OnElementChanged(e);

            if (e.NewElement != null)
            {
                if (Control == null)
                {
                    SetNativeControl(new AEditText(Context));
                }
                Control.Text = Element.Text;
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (e.PropertyName == Editor.TextProperty.PropertyName)
            {
                Control.Text = Element.Text;
            }
        }
        #endregion
    }

    /// <summary>
    /// A DatePicker as an edit text showing its Date in its Format.
    /// </summary>
    public class DatePickerRenderer : ViewRenderer<DatePicker, AEditText>
    {
        #region Constructors
        public DatePickerRenderer(AContext context) : base(context)
        {
        }
        #endregion

        #region Protected Methods
        protected override void OnElementChanged(ElementChangedEventArgs<DatePicker> e)
        {
            base.OnElementChanged(e);

            if (e.NewElement != null)
            {
                if (Control == null)
                {
                    SetNativeControl(new AEditText(Context));
                }
                // Only the date text is shown here; tapping opens no date dialog, unlike
                // Xamarin.Forms, which shows one to pick the date.
                Control.Text = Element.Date.ToString(Element.Format);
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (e.PropertyName == DatePicker.DateProperty.PropertyName || e.PropertyName == DatePicker.FormatProperty.PropertyName)
            {
                Control.Text = Element.Date.ToString(Element.Format);
            }
        }
        #endregion
    }

    /// <summary>
    /// A TimePicker as an edit text showing its Time in its Format.
    /// </summary>
    public class TimePickerRenderer : ViewRenderer<TimePicker, AEditText>
    {
        #region Constructors
        public TimePickerRenderer(AContext context) : base(context)
        {
        }
        #endregion

        #region Protected Methods
        protected override void OnElementChanged(ElementChangedEventArgs<TimePicker> e)
        {
            base.OnElementChanged(e);

            if (e.NewElement != null)
            {
                if (Control == null)
                {
                    SetNativeControl(new AEditText(Context));
                }
                // Only the time text is shown here; tapping opens no time dialog, unlike
                // Xamarin.Forms, which shows one to pick the time.
                Control.Text = DateTime.Today.Add(Element.Time).ToString(Element.Format);
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (e.PropertyName == TimePicker.TimeProperty.PropertyName || e.PropertyName == TimePicker.FormatProperty.PropertyName)
            {
                Control.Text = DateTime.Today.Add(Element.Time).ToString(Element.Format);
            }
        }
        #endregion
    }

    /// <summary>
    /// A WebView as a native view that takes touches (the page itself is not shown here).
    /// </summary>
    public class WebViewRenderer : ViewRenderer<WebView, AView>
    {
        #region Constructors
        public WebViewRenderer(AContext context) : base(context)
        {
        }
        #endregion

        #region Protected Methods
        protected override void OnElementChanged(ElementChangedEventArgs<WebView> e)
        {
            base.OnElementChanged(e);

            if (e.NewElement != null && Control == null)
            {
                // A plain view stands in for the Android WebView, so nothing from the element's
                // Source is loaded, unlike Xamarin.Forms.
                SetNativeControl(new AView(Context) { Clickable = true });
            }
        }
        #endregion
    }

    /// <summary>
    /// A BoxView, drawn by Draw.
    /// </summary>
    public class BoxRenderer : VisualElementRenderer<BoxView>
    {
        #region Constructors
        public BoxRenderer(AContext context) : base(context)
        {
        }
        #endregion
    }

    /// <summary>
    /// A CarouselPage.
    /// </summary>
    public class CarouselPageRenderer : VisualElementRenderer<CarouselPage>
    {
        #region Constructors
        public CarouselPageRenderer(AContext context) : base(context)
        {
        }
        #endregion
    }
}

namespace Xamarin.Forms.Platform.Android.AppCompat
{
    /// <summary>
    /// A Picker as an edit text showing its selected item.
    /// </summary>
    public class PickerRenderer : ViewRenderer<Picker, AEditText>
    {
        #region Constructors
        public PickerRenderer(AContext context) : base(context)
        {
        }
        #endregion

        #region Protected Methods
        protected override void OnElementChanged(ElementChangedEventArgs<Picker> e)
        {
            base.OnElementChanged(e);

            if (e.NewElement != null)
            {
                if (Control == null)
                {
                    SetNativeControl(new AEditText(Context));
                }
                UpdateText();
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (e.PropertyName == Picker.SelectedIndexProperty.PropertyName)
            {
                UpdateText();
            }
        }
        #endregion

        #region Internal / Private Methods
        void UpdateText()
        {
            int iIndex = Element.SelectedIndex;
            // In this stub, tapping opens no list to choose from, unlike Xamarin.Forms, which
            // shows a dialog of the items. Changes to the items alone do not refresh the text;
            // only SelectedIndex does.
            Control.Text = iIndex >= 0 && iIndex < Element.Items.Count ? Element.Items[iIndex] : "";
        }
        #endregion
    }
}
