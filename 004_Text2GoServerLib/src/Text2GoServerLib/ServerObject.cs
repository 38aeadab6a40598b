/*
 * Base class for remotable objects that raise events to listeners without blocking the caller.
 * fireAsyncEvent splits an event into its single handlers and runs each through asyncFire on a
 * thread-pool thread. invokeDelegate calls the handler, and any exception, such as one from a
 * disconnected remote listener, makes the derived class drop its handlers for that target.
 * eventCompleteCallback ends each asynchronous call, and the unlimited lease keeps the object
 * reachable while the process runs.
 */
using System;

namespace Text2GoServerLib
{
	/// <summary>
	/// An object to be called by the client and server. Has two main uses:
	/// - No need for connection building specific to a language; just add the interface and use it
	/// - Sets the lifetime to infinite
	/// </summary>
	public abstract class ServerObject : MarshalByRefObject
	{
		protected delegate void AsyncFire(Delegate receiver, object[] args);
		/// <summary>
		/// asyncFire and endCallback are created once in the constructor and reused for every
		/// dispatch.
		/// </summary>
		AsyncFire asyncFire;
		AsyncCallback endCallback;

		/// <summary>
		/// Called after a handler throws; the derived class removes the event handlers it holds
		/// whose Target is target.
		/// </summary>
		protected abstract void removeEventHandlersForTarget(object target);

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected ServerObject()
		{
			this.asyncFire = new AsyncFire(invokeDelegate);
			this.endCallback = new AsyncCallback(eventCompleteCallback);
		}

		/// <summary>
		/// This overridden member is used to ensure that the MarshalByRefObject
		/// never has its lifetime expire.
		/// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining | System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public override Object InitializeLifetimeService()
		{
			return null;
		}

		/// <summary>
		/// Utility function which removes all listeners for a given event which are
		/// bound on a particular object. This is useful in cleanup when the lifetime
		/// of two objects is unknown.
		/// </summary>
		/// <param name="eventDelegate">The event delegate.</param>
		/// <param name="target">The listener which should be removed.</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected static void removeTargetEventHandler(ref EventHandler eventDelegate, object target)
		{
            // eventDelegate is passed by ref, so the caller's event field itself is updated; null
            // means there are no handlers.
            if (eventDelegate == null)
                return;

			// Loops over a snapshot of the invocation list, so removals inside the loop do not
			// change what is iterated; removing the last handler leaves the field null.
			Delegate[] invocationList = eventDelegate.GetInvocationList();

			foreach (Delegate d in invocationList)
			{
				if (d.Target == target)
					eventDelegate = (EventHandler)Delegate.Remove(eventDelegate, d);
			}
		}

		/// <summary>
		/// Async-safe delegate firing which handles cleanup in case they go bad.
		/// </summary>
		/// <param name="eventToFire">An EventHandler reference.</param>
		/// <param name="args">Arguments to be passed to the EventHandler.</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected void fireAsyncEvent(Delegate eventToFire, params object[] args)
		{
			// Dispatch an async callback to the object.
			if (eventToFire == null)
				return;

			Delegate[] invocationList = eventToFire.GetInvocationList();

			foreach (Delegate receiver in invocationList)
			{
				// Each receiver gets its own BeginInvoke, so a slow or failing listener does not
				// hold up the others; the single receiver goes along as the async
				// state, and handlers may run in any order.
				this.asyncFire.BeginInvoke(receiver, args, this.endCallback, receiver);
			}
		}

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected void invokeDelegate(Delegate receiver, object[] args)
		{
			try
			{
				// DynamicInvoke wraps a handler's exception in TargetInvocationException; any
				// exception here is treated as a failed listener.
				receiver.DynamicInvoke(args);
			}
			catch (Exception)
			{
				removeEventHandlersForTarget(receiver.Target);
			}
		}

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected void eventCompleteCallback(IAsyncResult asyncResult)
		{
			try
			{
				// EndInvoke pairs with each BeginInvoke and rethrows anything that escaped
				// invokeDelegate, including exceptions from removeEventHandlersForTarget.
				asyncFire.EndInvoke(asyncResult);
			}
			// Clean up the invocation list for the delegate so it can be garbage
			// collected properly as soon as possible.
			catch (Exception)
			{
				// The cast holds because the result comes from a delegate BeginInvoke call, whose
				// IAsyncResult is a remoting AsyncResult.
				System.Runtime.Remoting.Messaging.AsyncResult asyncResultAlias = (System.Runtime.Remoting.Messaging.AsyncResult)asyncResult;
				Delegate dlg = (Delegate)asyncResultAlias.AsyncState;

				this.removeEventHandlersForTarget(dlg.Target);
			}
		}
	}
}
