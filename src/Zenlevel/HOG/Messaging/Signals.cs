using System;
using System.Collections.Generic;

namespace Zenlevel.HOG.Messaging
{
	/// <summary>
	/// Hands out one shared instance per signal class. Listeners added by hash (the signal's type
	/// name) run on every dispatch of a signal with that hash, whatever its payload.
	/// </summary>
	public static class Signals
	{
		private static readonly Dictionary<Type, ISignal> signals = new Dictionary<Type, ISignal>();

		private static readonly Dictionary<string, Callback> hashListeners = new Dictionary<string, Callback>();

		public static T Get<T>() where T : ISignal, new()
		{
			ISignal signal;
			if (!signals.TryGetValue(typeof(T), out signal))
			{
				signal = new T();
				signals.Add(typeof(T), signal);
			}
			return (T)signal;
		}

		public static void AddListenerToHash(string hash, Callback handler)
		{
			Callback callback;
			hashListeners.TryGetValue(hash, out callback);
			hashListeners[hash] = callback + handler;
		}

		public static void RemoveListenerFromHash(string hash, Callback handler)
		{
			Callback callback;
			if (hashListeners.TryGetValue(hash, out callback))
				hashListeners[hash] = callback - handler;
		}

		internal static void DispatchToHash(string hash)
		{
			Callback callback;
			if (hashListeners.TryGetValue(hash, out callback) && callback != null)
				callback.Invoke();
		}
	}
}
