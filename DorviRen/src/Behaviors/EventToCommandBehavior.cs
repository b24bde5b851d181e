/*
 * Binds a view event to a command by reflection. On attach it finds the event named by EventName
 * on the view's runtime type, then builds a delegate to OnEvent of that event's handler type and
 * subscribes it. On detach it unsubscribes that same delegate.
 */
using System;
using System.Reflection;
using System.Windows.Input;
using Xamarin.Forms;

namespace DorviRen.Behaviors
{
    /// <summary>
    /// Runs Command each time the view raises the event named by EventName, such as "TextChanged"
    /// on an Entry or "SelectedIndexChanged" on a Picker.
    /// </summary>
    public class EventToCommandBehavior : BindableBehavior<View>
    {
        #region Bindable Properties

        public static readonly BindableProperty EventNameProperty =
            BindableProperty.Create(nameof(EventName), typeof(string), typeof(EventToCommandBehavior), null);

        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior), null);

        #endregion

        #region Private Variables

        private EventInfo _eventInfo;
        private Delegate _eventHandler;

        #endregion

        #region Public Properties

        public string EventName
        {
            get { return (string)GetValue(EventNameProperty); }
            set { SetValue(EventNameProperty, value); }
        }

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        #endregion

        #region Protected Methods

        protected override void OnAttachedTo(View bindable)
        {
            base.OnAttachedTo(bindable);

            // EventName must already be set when the behavior attaches, because it is read only
            // here; changing it later does not move the subscription.
            _eventInfo = bindable.GetType().GetRuntimeEvent(EventName);

            if (_eventInfo == null)
            {
                throw new ArgumentException(string.Format("EventToCommandBehavior: {0} has no event named {1}", bindable.GetType().Name, EventName));
            }

            MethodInfo methodInfo = typeof(EventToCommandBehavior).GetTypeInfo().GetDeclaredMethod(nameof(OnEvent));
            // OnEvent's two object parameters let it be bound to the event's own handler type,
            // whatever its arguments class is.
            _eventHandler = methodInfo.CreateDelegate(_eventInfo.EventHandlerType, this);
            _eventInfo.AddEventHandler(bindable, _eventHandler);
        }

        protected override void OnDetachingFrom(View bindable)
        {
            if (_eventInfo != null && _eventHandler != null)
            {
                // Removes the stored delegate, the very instance that was added, which is what
                // lets go of the view.
                _eventInfo.RemoveEventHandler(bindable, _eventHandler);
            }

            _eventInfo = null;
            _eventHandler = null;

            base.OnDetachingFrom(bindable);
        }

        #endregion

        #region Internal / Private Methods

        private void OnEvent(object sender, object eventArgs)
        {
            // The event's sender and arguments are dropped, so the command always gets null, both
            // for CanExecute and for Execute.
            if (Command != null && Command.CanExecute(null))
            {
                Command.Execute(null);
            }
        }

        #endregion
    }
}
