/*
 * Base component that raises its events on the right thread. Derived classes call OnError or
 * RaiseEvent. These skip a null delegate and return early when CanRaiseEvents is false. Otherwise
 * they marshal the call through SynchronizingObject when that object reports InvokeRequired, or
 * call the handlers directly on the current thread. Error is the only event declared here; derived
 * classes route their own events through the same RaiseEvent so every event follows one rule. The
 * container constructor adds the component to the given container.
 */
using System;
using System.ComponentModel;
using System.IO;
using DotRas.Internal;

namespace DotRas.Design
{
    /// <summary>
    /// Represents a base class for components that can raise events that require synchronization with a rendezvous session.
    /// </summary>
    [ToolboxItem(false)]
    public abstract class RasComponent : Component
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DotRas.Design.RasComponent"/> class.
        /// </summary>
        protected RasComponent()
        {

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DotRas.Design.RasComponent"/> class.
        /// </summary>
        /// <param name="container">An <see cref="System.ComponentModel.IContainer"/> that represents the container for the component.</param>
        protected RasComponent(IContainer container)
        {
            // A null container is accepted and leaves the component unregistered rather than
            // failing.
            if (container != null)
                container.Add(this);
        }

        /// <summary>
        /// Occurs when an error occurs while processing.
        /// </summary>
        [SRDescription("RCErrorDesc")]
        public event EventHandler<ErrorEventArgs> Error;

        /// <summary>
        /// Gets or sets the object used to marshal the event handler calls issued when an error occurs.
        /// </summary>
        /// <value>
        /// An <see cref="System.ComponentModel.ISynchronizeInvoke"/> object used to marshal event handler calls that are issued when an error occurs; 
        /// otherwise, <code>null</code> if events are not required to be marshalled.
        /// </value>
        [DefaultValue(null)]
        [SRDescription("RCSyncObjectDesc")]
        public ISynchronizeInvoke SynchronizingObject { get; set; }

        /// <summary>
        /// Initializes the component.
        /// </summary>
        protected virtual void InitializeComponent()
        {

        }

        /// <summary>
        /// Raises the <see cref="DotRas.Design.RasComponent.Error"/> event.
        /// </summary>
        /// <param name="e">An <see cref="System.IO.ErrorEventArgs"/> that contains the event data.</param>
        protected void OnError(ErrorEventArgs e)
        {
            // Goes through RaiseEvent, so Error is marshalled or suppressed under exactly the same
            // rules as any derived event.
            RaiseEvent<ErrorEventArgs>(Error, e);
        }

        /// <summary>
        /// Raises an event with the specified delegate <paramref name="method"/> and event data <em>e</em>.
        /// </summary>
        /// <typeparam name="TEventArgs">The type that represents the events event data.</typeparam>
        /// <param name="method">The delegate implementation.</param>
        /// <param name="e">An <typeparamref name="TEventArgs"/> that contains the event data.</param>
        protected void RaiseEvent<TEventArgs>(System.EventHandler<TEventArgs> method, TEventArgs e) where TEventArgs : EventArgs
        {
            // With no subscribers the event delegate is null, so this check must come first.
            // CanRaiseEvents lets a Component derivative switch raising off entirely.
            if (method != null && CanRaiseEvents)
            {
                // Locks on the delegate instance captured at call time. Adding or removing a
                // handler creates a new delegate object, so concurrent raises only serialize while
                // the subscriber list is unchanged. ISynchronizeInvoke.Invoke is synchronous, so
                // when marshalling is needed the calling thread waits under this lock until the
                // handlers have finished on the target thread.
                lock (method)
                    if (SynchronizingObject != null && SynchronizingObject.InvokeRequired)
                        SynchronizingObject.Invoke(method, new object[] { this, e });
                    else
                        method(this, e);
            }
        }
    }
}
