// Stand-in for Android.Graphics.Drawables (Drawable, GradientDrawable, ShapeDrawable, LayerDrawable, BitmapDrawable)
// of Mono.Android: the backgrounds a view is given, kept as what they are made of.
using Android.Content.Res;
using Android.Views;

namespace Android.Graphics.Drawables
{
    /// <summary>
    /// Something a view can show as its background.
    /// </summary>
    public abstract class Drawable
    {
    }

    /// <summary>
    /// A shape filled with one colour.
    /// </summary>
    public class GradientDrawable : Drawable
    {
        #region Fields
        int iArgb;
        #endregion

        #region Public Methods
        public void SetColor(int argb)
        {
            iArgb = argb;
        }
        #endregion
    }

    /// <summary>
    /// A shape drawn with its Paint, inside its padding.
    /// </summary>
    public class ShapeDrawable : Drawable
    {
        #region Fields
        readonly Rect rectPadding = new Rect();
        #endregion

        #region Public Properties
        public Paint Paint { get; } = new Paint();
        #endregion

        #region Public Methods
        public void SetPadding(int left, int top, int right, int bottom)
        {
            rectPadding.Left = left;
            rectPadding.Top = top;
            rectPadding.Right = right;
            rectPadding.Bottom = bottom;
        }
        #endregion
    }

    /// <summary>
    /// Drawables stacked in order, each inset from the bounds by its own margins.
    /// </summary>
    public class LayerDrawable : Drawable
    {
        #region Fields
        readonly Drawable[] arrayLayers;
        readonly Rect[] arrayInsets;
        #endregion

        #region Constructors
        public LayerDrawable(Drawable[] layers)
        {
            arrayLayers = (Drawable[])layers.Clone();
            arrayInsets = new Rect[layers.Length];
            for (int iIndex = 0; iIndex < layers.Length; iIndex++)
            {
                arrayInsets[iIndex] = new Rect();
            }
        }
        #endregion

        #region Public Methods
        public void SetLayerInset(int index, int l, int t, int r, int b)
        {
            arrayInsets[index].Left = l;
            arrayInsets[index].Top = t;
            arrayInsets[index].Right = r;
            arrayInsets[index].Bottom = b;
        }
        #endregion
    }

    /// <summary>
    /// An image placed by its gravity.
    /// </summary>
    public class BitmapDrawable : Drawable
    {
        #region Constructors
        public BitmapDrawable(Resources res, Bitmap bitmap)
        {
            Bitmap = bitmap;
        }
        #endregion

        #region Public Properties
        public Bitmap Bitmap { get; }

        public GravityFlags Gravity { get; set; }
        #endregion
    }
}
