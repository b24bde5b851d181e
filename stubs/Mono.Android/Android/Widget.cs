// Stand-in for Android.Widget (TextView, EditText, Button) of Mono.Android: text views measured with their Paint.
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    /// <summary>
    /// A view showing text with its Paint (size in pixels, face, colour).
    /// </summary>
    public class TextView : View
    {
        #region Fields
        string sText = "";
        Typeface oTypeface;
        bool bSingleLine;
        int iLines;
        #endregion

        #region Constructors
        public TextView(Context context) : base(context)
        {
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Never null: no text reads as "".
        /// </summary>
        public string Text
        {
            get { return sText; }
            set { sText = value ?? ""; }
        }

        /// <summary>
        /// Reads in pixels; a value set is in scaled pixels (sp), as on Android.
        /// </summary>
        public float TextSize
        {
            get { return Paint.TextSize; }
            set { SetTextSize(ComplexUnitType.Sp, value); }
        }

        public Paint Paint { get; } = new Paint();

        public GravityFlags Gravity { get; set; } = GravityFlags.Left;

        public Typeface Typeface
        {
            get
            {
                return oTypeface;
            }
            set
            {
                oTypeface = value;
                Paint.SetTypeface(value);
            }
        }
        #endregion

        #region Public Methods
        public void SetTextSize(ComplexUnitType unit, float size)
        {
            Paint.TextSize = TypedValue.ApplyDimension(unit, size, Resources.DisplayMetrics);
        }

        public void SetTextColor(Color color)
        {
            Paint.Color = color;
        }

        public void SetSingleLine(bool singleLine)
        {
            bSingleLine = singleLine;
        }

        public void SetLines(int lines)
        {
            iLines = lines;
        }
        #endregion
    }

    /// <summary>
    /// A text view the user types into.
    /// </summary>
    public class EditText : TextView
    {
        #region Fields
        bool bSelectAllOnFocus;
        #endregion

        #region Constructors
        public EditText(Context context) : base(context)
        {
            Clickable = true;
        }
        #endregion

        #region Public Methods
        public void SetSelectAllOnFocus(bool selectAllOnFocus)
        {
            bSelectAllOnFocus = selectAllOnFocus;
        }
        #endregion
    }

    /// <summary>
    /// A text view that is tapped.
    /// </summary>
    public class Button : TextView
    {
        #region Constructors
        public Button(Context context) : base(context)
        {
            Clickable = true;
        }
        #endregion
    }
}
