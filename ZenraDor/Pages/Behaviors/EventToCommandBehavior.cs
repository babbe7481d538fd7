/*
 * Attaches to a View and subscribes to the event named by EventName, which it looks up by
 * reflection when attached. When that event fires, Command runs with CommandParameter if
 * CanExecute allows it. When there is no Command, a parameter that is a VisualElement gets the
 * focus instead. The behavior copies its element's BindingContext on attach and again on every
 * change, so Command and CommandParameter bindings resolve against the element's view model.
 * EventName must be set before attaching, and detaching removes both subscriptions.
 */
using System;
using System.Reflection;
using System.Windows.Input;

using Xamarin.Forms;

namespace ZenraDor.Pages.Behaviors
{
    /// <summary>
    /// Exécute une commande quand un événement de l'élément se produit.
    /// Sans commande, un paramètre qui est un élément de l'écran reçoit le focus (passage au champ suivant).
    /// </summary>
    public class EventToCommandBehavior : Behavior<View>
    {
        #region Bindable properties

        /// <summary>
        /// Read only once, in OnAttachedTo, so setting a new name after attaching does not move the
        /// subscription to another event.
        /// </summary>
        public static readonly BindableProperty EventNameProperty = BindableProperty.Create(nameof(EventName), typeof(string), typeof(EventToCommandBehavior), null);

        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior), null);

        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(EventToCommandBehavior), null);

        #endregion

        #region Attributes

        private View associatedObject;
        private EventInfo eventInfo;
        private Delegate eventHandler;

        #endregion

        #region Properties

        /// <summary>
        /// Nom de l'événement écouté
        /// </summary>
        public string EventName
        {
            get { return (string)GetValue(EventNameProperty); }
            set { SetValue(EventNameProperty, value); }
        }

        /// <summary>
        /// Commande exécutée
        /// </summary>
        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        /// <summary>
        /// Paramètre de la commande
        /// </summary>
        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        #endregion

        #region Protected overriden methods

        protected override void OnAttachedTo(View bindable)
        {
            base.OnAttachedTo(bindable);

            associatedObject = bindable;

            // Le comportement se lie au même contexte que son élément
            BindingContext = bindable.BindingContext;
            bindable.BindingContextChanged += OnAssociatedBindingContextChanged;

            eventInfo = bindable.GetType().GetRuntimeEvent(EventName);
            // An unknown event name fails here with an ArgumentException, so the mistake shows
            // when the behavior is attached instead of the command silently never running.
            if (eventInfo == null)
            {
                throw new ArgumentException("EventToCommandBehavior : l'événement " + EventName + " n'existe pas sur " + bindable.GetType().Name);
            }

            MethodInfo methodInfo = typeof(EventToCommandBehavior).GetTypeInfo().GetDeclaredMethod(nameof(OnEvent));
            // OnEvent takes two object parameters, which lets this one method bind to any handler
            // type whose sender and arguments are reference types. The delegate is kept so that
            // the same instance can be removed on detach.
            eventHandler = methodInfo.CreateDelegate(eventInfo.EventHandlerType, this);
            eventInfo.AddEventHandler(bindable, eventHandler);
        }

        protected override void OnDetachingFrom(View bindable)
        {
            // Both fields are still null if attaching threw before subscribing, and then there is
            // nothing to remove.
            if (eventInfo != null && eventHandler != null)
            {
                eventInfo.RemoveEventHandler(bindable, eventHandler);
            }

            bindable.BindingContextChanged -= OnAssociatedBindingContextChanged;
            associatedObject = null;

            base.OnDetachingFrom(bindable);
        }

        #endregion

        #region Private methods

        private void OnAssociatedBindingContextChanged(object sender, EventArgs e)
        {
            BindingContext = associatedObject.BindingContext;
        }

        private void OnEvent(object sender, object eventArgs)
        {
            object oParameter = CommandParameter;

            if (Command != null)
            {
                if (Command.CanExecute(oParameter))
                {
                    Command.Execute(oParameter);
                }
            }
            else if (oParameter is VisualElement nextElement)
            {
                // For example, an Entry whose Completed event passes the next Entry as its
                // parameter moves the cursor to that field.
                nextElement.Focus();
            }
        }

        #endregion
    }
}
