// Stand-in for Android.Views (View, ViewGroup, IViewParent, GravityFlags, MotionEvent) of Mono.Android: a view tree
// that is laid out, touched and drawn by the host.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;

namespace Android.Views
{
    /// <summary>
    /// Where content sits in its box.
    /// </summary>
    [Flags]
    public enum GravityFlags
    {
        Left = 3,
        Right = 5,
        Center = 17
    }

    /// <summary>
    /// A touch on the screen.
    /// </summary>
    public class MotionEvent
    {
    }

    /// <summary>
    /// The view that holds another.
    /// </summary>
    public interface IViewParent
    {
        void RequestDisallowInterceptTouchEvent(bool disallowIntercept);
    }

    /// <summary>
    /// A box on the screen of the context's app.
    /// </summary>
    public class View
    {
        #region Nested Types
        public class LayoutChangeEventArgs : EventArgs
        {
        }
        #endregion

        #region Fields
        int iLeft;
        int iTop;
        int iRight;
        int iBottom;
        #endregion

        #region Constructors
        public View(Context context)
        {
            Context = context;
        }
        #endregion

        #region Events
        /// <summary>
        /// Raised after Layout has moved or resized the view.
        /// </summary>
        public event EventHandler<LayoutChangeEventArgs> LayoutChange;
        #endregion

        #region Public Properties
        public Context Context { get; }

        public Resources Resources
        {
            get { return Context.Resources; }
        }

        public IViewParent Parent { get; internal set; }

        public int Width
        {
            get { return iRight - iLeft; }
        }

        public int Height
        {
            get { return iBottom - iTop; }
        }

        public Drawable Background { get; set; }

        public bool Focusable { get; set; } = true;

        /// <summary>
        /// Whether a touch on the view is taken by it.
        /// </summary>
        public bool Clickable { get; set; }
        #endregion

        #region Public Methods
        public void SetBackground(Drawable background)
        {
            Background = background;
        }

        /// <summary>
        /// Places the view at left, top, right, bottom of its parent, then lays out its content.
        /// </summary>
        public void Layout(int l, int t, int r, int b)
        {
            bool bChanged = l != iLeft || t != iTop || r != iRight || b != iBottom;
            iLeft = l;
            iTop = t;
            iRight = r;
            iBottom = b;
            OnLayout(bChanged, l, t, r, b);
            if (bChanged)
            {
                LayoutChange?.Invoke(this, new LayoutChangeEventArgs());
            }
        }

        /// <summary>
        /// The part of the view to draw in, in its own coordinates.
        /// </summary>
        public void GetDrawingRect(Rect outRect)
        {
            outRect.Left = 0;
            outRect.Top = 0;
            outRect.Right = Width;
            outRect.Bottom = Height;
        }

        /// <summary>
        /// True if the view takes the touch.
        /// </summary>
        public virtual bool DispatchTouchEvent(MotionEvent e)
        {
            return Clickable;
        }

        public virtual void Draw(Canvas canvas)
        {
        }
        #endregion

        #region Protected Methods
        protected virtual void OnLayout(bool changed, int left, int top, int right, int bottom)
        {
        }
        #endregion
    }

    /// <summary>
    /// A view holding child views; touches and drawing go to the children.
    /// </summary>
    public class ViewGroup : View, IViewParent
    {
        #region Fields
        readonly List<View> listChildren = new List<View>();
        bool bDisallowIntercept;
        #endregion

        #region Constructors
        public ViewGroup(Context context) : base(context)
        {
        }
        #endregion

        #region Public Methods
        public void AddView(View child)
        {
            listChildren.Add(child);
            child.Parent = this;
        }

        /// <summary>
        /// A child asks that this group and its parents leave its touches to it.
        /// </summary>
        public void RequestDisallowInterceptTouchEvent(bool disallowIntercept)
        {
            bDisallowIntercept = disallowIntercept;
            Parent?.RequestDisallowInterceptTouchEvent(disallowIntercept);
        }

        /// <summary>
        /// The touch goes to the children, topmost first, until one takes it.
        /// </summary>
        public override bool DispatchTouchEvent(MotionEvent e)
        {
            for (int iIndex = listChildren.Count - 1; iIndex >= 0; iIndex--)
            {
                if (listChildren[iIndex].DispatchTouchEvent(e))
                {
                    return true;
                }
            }
            return base.DispatchTouchEvent(e);
        }

        public override void Draw(Canvas canvas)
        {
            base.Draw(canvas);
            foreach (View child in listChildren)
            {
                child.Draw(canvas);
            }
        }
        #endregion
    }
}
