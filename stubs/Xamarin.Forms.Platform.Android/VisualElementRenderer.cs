// Stand-in for the renderer bases of the Android platform assembly of Xamarin.Forms (IVisualElementRenderer,
// VisualElementRenderer, ViewRenderer, ElementChangedEventArgs, ColorExtensions.ToAndroid).
using System;
using System.ComponentModel;
using AColor = Android.Graphics.Color;
using AContext = Android.Content.Context;
using AView = Android.Views.View;
using AViewGroup = Android.Views.ViewGroup;

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>
    /// The old and the new element of a renderer.
    /// </summary>
    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        #region Constructors
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }
        #endregion

        #region Public Properties
        public TElement OldElement { get; }

        public TElement NewElement { get; }
        #endregion
    }

    /// <summary>
    /// A renderer as the host reaches it: Registrar.Registered.GetHandlerForObject&lt;IVisualElementRenderer&gt;(element,
    /// context) makes one, SetElement attaches the element.
    /// </summary>
    public interface IVisualElementRenderer : IRegisterable
    {
        VisualElement Element { get; }

        AView View { get; }

        void SetElement(VisualElement element);
    }

    /// <summary>
    /// The Android view group of one Forms element; it follows the element's property changes.
    /// </summary>
    public class VisualElementRenderer<TElement> : AViewGroup, IVisualElementRenderer where TElement : VisualElement
    {
        #region Constructors
        public VisualElementRenderer(AContext context) : base(context)
        {
        }
        #endregion

        #region Public Properties
        public TElement Element { get; private set; }

        VisualElement IVisualElementRenderer.Element
        {
            get { return Element; }
        }

        public AView View
        {
            get { return this; }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Attaches element (detaching the old one) and calls OnElementChanged.
        /// </summary>
        public void SetElement(TElement element)
        {
            TElement oldElement = Element;
            if (oldElement != null)
            {
                oldElement.PropertyChanged -= OnElementPropertyChanged;
            }
            Element = element;
            if (element != null)
            {
                element.PropertyChanged += OnElementPropertyChanged;
            }
            OnElementChanged(new ElementChangedEventArgs<TElement>(oldElement, element));
        }

        void IVisualElementRenderer.SetElement(VisualElement element)
        {
            SetElement((TElement)element);
        }
        #endregion

        #region Protected Methods
        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e)
        {
        }

        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }
        #endregion
    }

    /// <summary>
    /// A renderer whose element is shown by one native control, laid out over the whole renderer.
    /// </summary>
    public class ViewRenderer<TView, TNativeView> : VisualElementRenderer<TView> where TView : View where TNativeView : AView
    {
        #region Constructors
        public ViewRenderer(AContext context) : base(context)
        {
        }
        #endregion

        #region Public Properties
        public TNativeView Control { get; private set; }
        #endregion

        #region Protected Methods
        protected void SetNativeControl(TNativeView control)
        {
            Control = control;
            AddView(control);
        }

        protected override void OnLayout(bool changed, int left, int top, int right, int bottom)
        {
            Control?.Layout(0, 0, right - left, bottom - top);
        }
        #endregion
    }

    public static class ColorExtensions
    {
        #region Public Methods
        /// <summary>
        /// The Android colour of a Forms colour (components 0 to 1 become 0 to 255).
        /// </summary>
        public static AColor ToAndroid(this Color self)
        {
            return new AColor((int)Math.Round(self.R * 255), (int)Math.Round(self.G * 255), (int)Math.Round(self.B * 255), (int)Math.Round(self.A * 255));
        }
        #endregion
    }
}
