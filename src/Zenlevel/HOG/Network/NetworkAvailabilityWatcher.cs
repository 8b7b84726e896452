/*
 * Caches the device's internet reachability and refreshes it at most once per
 * CheckConnectionRationInSec seconds of real time, unless a refresh is forced. Each frame it
 * raises OnNetworkAvailabilityChanged when the value differs from the previous frame's.
 */
using UnityEngine;

namespace Zenlevel.HOG.Network
{
	public class NetworkAvailabilityWatcher : ASingleton<NetworkAvailabilityWatcher>
	{
		[System.Serializable]
		public class NetworkAvailabilityConfig {
			public uint CheckConnectionRationInSec = 20;
		}

		#region Events & delegates

		public event System.Action<NetworkReachability> OnNetworkAvailabilityChanged;

		#endregion
		
		#region private members
		
		[SerializeField]
		private NetworkAvailabilityConfig Config;
		
		/// <summary>
		/// Starting at float.MinValue makes the first call's elapsed time exceed any interval, so
		/// the first read always queries Unity.
		/// </summary>
		private float lastNetworkReachabilityCheckAt = float.MinValue;

		private NetworkReachability? lastNetworkReachability;
		private NetworkReachability cachedNetworkReachability;

		#endregion

		#region Public Methods

		public NetworkReachability GetNetworkReachability(bool force = false) {
			float now = Time.realtimeSinceStartup;
			// With the default of 20, a call 12 s after the last check returns the cached value,
			// while a call at 21 s reads it again.
			if (force || (now - lastNetworkReachabilityCheckAt) > Config.CheckConnectionRationInSec) {
				cachedNetworkReachability = Application.internetReachability;
				lastNetworkReachabilityCheckAt = now;
			}
			return cachedNetworkReachability;
		}

		public bool IsNetworkAvailable {
			get {
				return (GetNetworkReachability() != NetworkReachability.NotReachable);
			}
		}

		#endregion
		


		void Start() {
			Debug.Log("Network Reachability: " + GetNetworkReachability());
		}

		void Update () {

			NetworkReachability nr = GetNetworkReachability();

			if(OnNetworkAvailabilityChanged != null) {
				// The previous value is null on the first frame, so no event fires until one has
				// been stored.
				if(this.lastNetworkReachability != null && this.lastNetworkReachability != nr)
				{
					OnNetworkAvailabilityChanged(nr);
				}
			}
			this.lastNetworkReachability = GetNetworkReachability();
		}

		void OnApplicationPause(bool isPaused)
		{
			// Pausing or resuming forces a fresh read, since the cached value may be stale after
			// time away.
			GetNetworkReachability(true);
		}

		void Dispose() {
			OnNetworkAvailabilityChanged = null;
			this.lastNetworkReachability = null;
		}
	}
}
