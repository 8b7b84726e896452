using System;
using UnityEngine;
using UnityEngine.Scripting;

namespace Zenlevel.AssetBundle
{
    [Serializable]
	[Preserve]
    public class AssetBundleManifest
    {
		public static readonly Hash128 EMPTY_HASH_128 =  new Hash128(0, 0, 0, 0);
		
		[SerializeField] private string fullName;
		[SerializeField] private string name;
		[SerializeField] private string variant;
		[SerializeField] private uint crc;
		[SerializeField] private string hash;
		private Hash128? hash128;
		[SerializeField] private long sizeInBytes = -1;
		[SerializeField] private string[] dependencies;

        public AssetBundleManifest(string fullName, string hash)
        {
            this.fullName = fullName;
            this.hash = hash;
			this.Setup();
        }

        public AssetBundleManifest(string fullName, Hash128 hash) : this(fullName: fullName, hash: hash.ToString()) { this.hash128 = hash; }

		public string FullName { get { return this.fullName; } }
		public string Name { get { return this.name; } }
		/// <summary>
		/// An empty variant is reported as null, so callers only need to check for null.
		/// </summary>
		public string Variant { get { return string.IsNullOrEmpty(this.variant) ? null : this.variant; } }
		public uint Crc { get { return this.crc; } }
		public string StringHash { get { return this.hash; } }
        public Hash128 Hash
        {
			get
			{
				// The parse is cached on first access. The Hash128 constructor sets the cache up
				// front.
				hash128 = hash128 ?? Hash128.Parse(this.hash); 
				return hash128.Value;
			}
        }
		public long SizeInBytes { get { return this.sizeInBytes; } }
		public string[] Dependencies { get { return this.dependencies; } }

		/// <summary>
		/// If set to true, it'll not verify with the server if this bundle needs updating.
		/// Useful for stuff that does not change often but is too big to be shipped with the builtinManifest.
		/// </summary>
		/// <value><c>true</c> if should not check for updates; otherwise, <c>false</c>.</value>
		public bool IgnoreRemoteCheck { get; set; }

        void Setup()
		{
			this.name = this.fullName;

			// Only the parts before the first dot and after it are kept. In "a.b.c", the name is
			// "a" and the variant is "b".
			if (this.fullName.Contains("."))
			{
				string[] bundleSplit = this.fullName.Split('.');
				this.name = bundleSplit[0];
				this.variant = bundleSplit[1];
			}

			// This constructor sets no size, so -1 means the size is unknown.
			this.sizeInBytes = -1;
        }
	}
}
