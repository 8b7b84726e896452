/*
 * Typed signal bases for zero to three arguments. Each keeps a multicast delegate of local
 * listeners. Dispatch calls those listeners first and then hands the inherited hash, the runtime
 * type name, to Signals.DispatchToHash.
 */
using System;
using Object = UnityEngine.Object;

namespace Zenlevel.HOG.Messaging {
	public abstract class ASignal: ABaseSignal {
	    private Callback callback;

		protected ASignal() {
		}

		public void AddListener(Callback handler) {
			// Adding the same handler twice makes it fire twice. RemoveListener drops one
			// occurrence.
			callback += handler;
		}

		public void RemoveListener(Callback handler) {
			callback -= handler;
		}

		public void Dispatch() {
			if (callback != null)
				callback.Invoke();
			Signals.DispatchToHash(hash);
		}
	}

	public abstract class ASignal<T>: ABaseSignal {
		private Callback<T> callback;

		protected ASignal() {
		}

		public void AddListener(Callback<T> handler) {
			callback += handler;
		}

		public void RemoveListener(Callback<T> handler) {
			callback -= handler;
		}

		public void Dispatch(T arg1) {
			if (callback != null)
				callback.Invoke(arg1);
			Signals.DispatchToHash(hash);
		}
	}

	public abstract class ASignal<T, U>: ABaseSignal {
		private Callback<T, U> callback;

		protected ASignal() {
		}

		public void AddListener(Callback<T, U> handler) {
			callback += handler;
		}

		public void RemoveListener(Callback<T, U> handler) {
			callback -= handler;
		}

		public void Dispatch(T arg1, U arg2) {
			if (callback != null)
				callback.Invoke(arg1, arg2);
			Signals.DispatchToHash(hash);
		}
	}

	public abstract class ASignal<T, U, V>: ABaseSignal {
		private Callback<T, U, V> callback;

		protected ASignal() {
		}

		public void AddListener(Callback<T, U, V> handler) {
			callback += handler;
		}

		public void RemoveListener(Callback<T, U, V> handler) {
			callback -= handler;
		}

		public void Dispatch(T arg1, U arg2, V arg3) {
			if (callback != null)
				callback.Invoke(arg1, arg2, arg3);
			Signals.DispatchToHash(hash);
		}
	}
}
