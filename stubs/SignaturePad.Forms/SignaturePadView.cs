// Stand-in for the SignaturePad.Forms package (not served here): only the members DorviRen calls.
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace SignaturePad
{
    /// <summary>
    /// DorviRen imports this namespace but calls nothing in it; a namespace exists only where a
    /// type does.
    /// </summary>
    internal static class NamespaceHolder
    {
    }
}

namespace SignaturePad.Forms
{
    /// <summary>
    /// A pad the user signs on. It keeps the strokes drawn on it; <see cref="Points"/> gives them
    /// as one list with a (0,0) point between strokes. The phone's touch layer reports a finished
    /// stroke through <see cref="AddStroke"/>, and a tap on the clear label clears the pad.
    /// </summary>
    public class SignaturePadView : Grid
    {
        #region Bindable Properties

        public static readonly BindableProperty CaptionTextProperty = BindableProperty.Create(nameof(CaptionText), typeof(string), typeof(SignaturePadView), "");
        public static readonly BindableProperty CaptionTextColorProperty = BindableProperty.Create(nameof(CaptionTextColor), typeof(Color), typeof(SignaturePadView), Color.Default);
        public static readonly BindableProperty ClearTextProperty = BindableProperty.Create(nameof(ClearText), typeof(string), typeof(SignaturePadView), "");
        public static readonly BindableProperty ClearTextColorProperty = BindableProperty.Create(nameof(ClearTextColor), typeof(Color), typeof(SignaturePadView), Color.Default);
        public static readonly BindableProperty PromptTextProperty = BindableProperty.Create(nameof(PromptText), typeof(string), typeof(SignaturePadView), "");
        public static readonly BindableProperty PromptTextColorProperty = BindableProperty.Create(nameof(PromptTextColor), typeof(Color), typeof(SignaturePadView), Color.Default);
        public static readonly BindableProperty SignatureLineColorProperty = BindableProperty.Create(nameof(SignatureLineColor), typeof(Color), typeof(SignaturePadView), Color.Default);
        public static readonly BindableProperty StrokeColorProperty = BindableProperty.Create(nameof(StrokeColor), typeof(Color), typeof(SignaturePadView), Color.Black);
        public static readonly BindableProperty StrokeWidthProperty = BindableProperty.Create(nameof(StrokeWidth), typeof(float), typeof(SignaturePadView), 2f);
        public static readonly BindableProperty StrokeCompletedCommandProperty = BindableProperty.Create(nameof(StrokeCompletedCommand), typeof(ICommand), typeof(SignaturePadView), null);
        public static readonly BindableProperty ClearedCommandProperty = BindableProperty.Create(nameof(ClearedCommand), typeof(ICommand), typeof(SignaturePadView), null);

        #endregion

        #region Fields

        private readonly List<Point[]> listStrokes = new List<Point[]>();
        private readonly Label labelClear;

        #endregion

        #region Constructor

        public SignaturePadView()
        {
            RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            labelClear = NewLabel(ClearTextProperty, ClearTextColorProperty);
            labelClear.HorizontalOptions = LayoutOptions.End;
            labelClear.IsVisible = false;
            labelClear.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(Clear) });

            Label labelPrompt = NewLabel(PromptTextProperty, PromptTextColorProperty);
            labelPrompt.HorizontalOptions = LayoutOptions.Start;
            Label labelCaption = NewLabel(CaptionTextProperty, CaptionTextColorProperty);
            labelCaption.HorizontalOptions = LayoutOptions.Center;

            Children.Add(labelClear, 0, 0);
            Children.Add(labelPrompt, 0, 2);
            Children.Add(labelCaption, 0, 2);
        }

        #endregion

        #region Public Properties

        public string CaptionText
        {
            get { return (string)GetValue(CaptionTextProperty); }
            set { SetValue(CaptionTextProperty, value); }
        }

        public Color CaptionTextColor
        {
            get { return (Color)GetValue(CaptionTextColorProperty); }
            set { SetValue(CaptionTextColorProperty, value); }
        }

        /// <summary>
        /// The text of the label that clears the pad when tapped; shown while the pad has strokes.
        /// </summary>
        public string ClearText
        {
            get { return (string)GetValue(ClearTextProperty); }
            set { SetValue(ClearTextProperty, value); }
        }

        public Color ClearTextColor
        {
            get { return (Color)GetValue(ClearTextColorProperty); }
            set { SetValue(ClearTextColorProperty, value); }
        }

        public string PromptText
        {
            get { return (string)GetValue(PromptTextProperty); }
            set { SetValue(PromptTextProperty, value); }
        }

        public Color PromptTextColor
        {
            get { return (Color)GetValue(PromptTextColorProperty); }
            set { SetValue(PromptTextColorProperty, value); }
        }

        public Color SignatureLineColor
        {
            get { return (Color)GetValue(SignatureLineColorProperty); }
            set { SetValue(SignatureLineColorProperty, value); }
        }

        public Color StrokeColor
        {
            get { return (Color)GetValue(StrokeColorProperty); }
            set { SetValue(StrokeColorProperty, value); }
        }

        public float StrokeWidth
        {
            get { return (float)GetValue(StrokeWidthProperty); }
            set { SetValue(StrokeWidthProperty, value); }
        }

        /// <summary>
        /// Run each time a stroke is finished.
        /// </summary>
        public ICommand StrokeCompletedCommand
        {
            get { return (ICommand)GetValue(StrokeCompletedCommandProperty); }
            set { SetValue(StrokeCompletedCommandProperty, value); }
        }

        /// <summary>
        /// Run when the pad is cleared from its clear label.
        /// </summary>
        public ICommand ClearedCommand
        {
            get { return (ICommand)GetValue(ClearedCommandProperty); }
            set { SetValue(ClearedCommandProperty, value); }
        }

        /// <summary>
        /// The points of all strokes in order, with a (0,0) point between two strokes. Setting it
        /// replaces the strokes, splitting the list at each (0,0) point.
        /// </summary>
        public IEnumerable<Point> Points
        {
            get
            {
                List<Point> listPoints = new List<Point>();

                foreach (Point[] aStroke in listStrokes)
                {
                    if (listPoints.Count > 0)
                    {
                        listPoints.Add(Point.Zero);
                    }
                    listPoints.AddRange(aStroke);
                }

                return listPoints;
            }
            set
            {
                listStrokes.Clear();
                List<Point> listStroke = new List<Point>();

                foreach (Point pt in (value ?? Enumerable.Empty<Point>()).Concat(new[] { Point.Zero }))
                {
                    if (pt != Point.Zero)
                    {
                        listStroke.Add(pt);
                    }
                    else if (listStroke.Count > 0)
                    {
                        listStrokes.Add(listStroke.ToArray());
                        listStroke.Clear();
                    }
                }

                labelClear.IsVisible = listStrokes.Count > 0;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// What the phone's touch layer reports when a finger lifts: one finished stroke, in the
        /// pad's coordinates. Runs <see cref="StrokeCompletedCommand"/>.
        /// </summary>
        public void AddStroke(IEnumerable<Point> stroke)
        {
            Point[] aStroke = stroke.Where(pt => pt != Point.Zero).ToArray();

            if (aStroke.Length == 0)
            {
                return;
            }

            listStrokes.Add(aStroke);
            labelClear.IsVisible = true;
            Execute(StrokeCompletedCommand);
        }

        /// <summary>
        /// Removes all strokes, as a tap on the clear label does, and runs
        /// <see cref="ClearedCommand"/>.
        /// </summary>
        public void Clear()
        {
            listStrokes.Clear();
            labelClear.IsVisible = false;
            Execute(ClearedCommand);
        }

        #endregion

        #region Private Methods

        private Label NewLabel(BindableProperty textProperty, BindableProperty colorProperty)
        {
            Label label = new Label { VerticalOptions = LayoutOptions.Center };
            label.SetBinding(Label.TextProperty, new Binding(textProperty.PropertyName, source: this));
            label.SetBinding(Label.TextColorProperty, new Binding(colorProperty.PropertyName, source: this));
            return label;
        }

        private static void Execute(ICommand command)
        {
            if (command != null && command.CanExecute(null))
            {
                command.Execute(null);
            }
        }

        #endregion
    }
}
