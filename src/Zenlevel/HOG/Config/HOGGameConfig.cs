/*
 * Serialized build and environment settings exposed through read-only properties, some of them
 * derived. Version strings are assembled from the version array and the build number. CDN values
 * come from the provider chosen by name, and from a URL policy whose placeholders are filled from
 * the same settings.
 */
using UnityEngine;
using System;

namespace Zenlevel.HOG.Config
{
	public sealed class HOGGameConfig : ScriptableObject
	{
		#region unity serialized fields
		[SerializeField]
		private string environment;
		[SerializeField]
		private string git_branch;
		[SerializeField]
		private int[] version_number;
		[SerializeField]
		private int build_number;
		[SerializeField]
		private string itemDBHost;

		[SerializeField]
		private string cdn_url_policy;
		[SerializeField]
		private string cdn_version_filename;

		[SerializeField]
		private int facebook_app_id_index;

		[SerializeField]
		private bool unity_adds_test_mode;



		[SerializeField]
		private Project project;
		[SerializeField]
		private App app;
		[SerializeField]
		private CDN cdn;
		[SerializeField]
		private Server server;
		[SerializeField]
		private IOS ios;
		[SerializeField]
		private Android android;

		#endregion

		public string Environment {
			get {
				return environment;
			}
		}

		/// <summary>
		/// version_number needs at least three entries, read as major, minor and patch.
		/// </summary>
		public int MajorVersion {
			get {
				return version_number [0];
			}
		}

		public int MinorVersion {
			get {
				return version_number [1];
			}
		}

		public int PatchVersion {
			get {
				return version_number [2];
			}
		}

		public int BuildNumber {
			get {
				return build_number;
			}
		}

		public string Version {
			get {
				return this.MajorVersion.ToString () + '.' + this.MinorVersion + '.' + this.PatchVersion;
			}
		}

		public string FullVersion {
			get {
				return this.Version + '.' + this.build_number;
			}
		}

		#region General

		public bool UnityAddsInTestMode {
			get {
				return unity_adds_test_mode;
			}
		}

		#endregion

		#region Fuse

		public string Branch {
			get {
				return git_branch;
			}
		}

		#endregion
	

		#region CDN

		public string CdnUrl {
			get { return string.Format ("{0}://{1}/{2}", this.CDNProvider.protocol, this.CDNProvider.ip, !string.IsNullOrEmpty (this.CDNProvider.root) ? this.CDNProvider.root : string.Empty); }
		}

		public string CdnUrlPolicy {
			// Fills the {env}, {branch}, {version_number} and {build_number} placeholders; all
			// other text passes through unchanged.
			get { return cdn_url_policy.Replace ("{env}", this.environment).Replace ("{branch}", this.git_branch).Replace ("{version_number}", this.Version).Replace ("{build_number}", this.BuildNumber.ToString ()); }
		}

		public string CdnVersionFileName {
			get { return cdn_version_filename; }
		}

		#endregion

		#region IBaseGameConfigInfo implementation

		public CDNProvider CDNProvider {
			get {
				// The name must match exactly, including case; any other name throws
				// EntryPointNotFoundException.
				switch (cdn.provider) {
				case "aws":
					return cdn.aws;
				case "akamai":
					return cdn.akamai;
				case "level3":
					return cdn.level3;
				}
				throw new EntryPointNotFoundException ("No CDN provider existing with name: " + cdn.provider);
			}
		}

		public Server Server {
			get {
				return server;
			}
		}

		public Project Project {
			get {
				return project;
			}
		}

		public App App {
			get {
				return app;
			}
		}

		public long StoreGameId {
			get {
				// Read from the Android settings on every platform.
				return android.game_id;
			}
		}

		#endregion
	}

}
