using System;
using Xamarin.Forms;

namespace DorviRen.Behaviors
{
    /// <summary>
    /// A behavior that takes the binding context of the view it is attached to, so its own
    /// bindable properties can be bound to the page's view model.
    /// </summary>
    public class BindableBehavior<T> : Behavior<T> where T : BindableObject
    {
        #region Public Properties

        /// <summary>
        /// The view the behavior is attached to; null while detached.
        /// </summary>
        public T AssociatedObject { get; private set; }

        #endregion

        #region Protected Methods

        protected override void OnAttachedTo(T bindable)
        {
            base.OnAttachedTo(bindable);

            AssociatedObject = bindable;

            if (bindable.BindingContext != null)
            {
                BindingContext = bindable.BindingContext;
            }

            bindable.BindingContextChanged += OnBindingContextChanged;
        }

        protected override void OnDetachingFrom(T bindable)
        {
            base.OnDetachingFrom(bindable);

            bindable.BindingContextChanged -= OnBindingContextChanged;

            AssociatedObject = null;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (AssociatedObject != null && BindingContext != AssociatedObject.BindingContext)
            {
                BindingContext = AssociatedObject.BindingContext;
            }
        }

        #endregion

        #region Internal / Private Methods

        private void OnBindingContextChanged(object sender, EventArgs e)
        {
            OnBindingContextChanged();
        }

        #endregion
    }
}
