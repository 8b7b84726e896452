/*
 * Serializable structs for configuration: CDN settings with three provider entries, a server with
 * a nested auth endpoint, project build settings, and platform and app identifiers. Public fields
 * on Serializable structs let Unity's serialization fill them.
 */
using UnityEngine;

namespace Zenlevel.HOG.Config
{
    [System.Serializable]
    public struct CDN
    {
        /// <summary>
        /// The provider name is kept as a separate string from the three fixed entries below.
        /// </summary>
        public string provider;
        public CDNProvider aws;
        public CDNProvider level3;
        public CDNProvider akamai;
    }

    [System.Serializable]
    public struct CDNProvider
    {
        public string protocol;
        public string ip;
        public string root;
    }

    [System.Serializable]
    public struct Auth
    {
        public string protocol;
        /// <summary>
        /// Port is an int here and in Server, while ip and path are strings.
        /// </summary>
        public int port;
        public string ip;
        public string path;
    }

    [System.Serializable]
    public struct Server
    {
        public string protocol;
        public string ip;
        public int port;
        public Auth auth;
    }

    [System.Serializable]
    public struct Project
    {
        public int pid;
        public string productname;
        public string information;
        public bool development_build;
        public string[] defines;
    }

    [System.Serializable]
    public struct Android
    {
        /// <summary>
        /// game_id is a long in both platform structs, so it can exceed int range.
        /// </summary>
        public long game_id;
        public string keystore_name;
        public string key_alias;
        public bool obb_on;
    }

    [System.Serializable]
    public struct IOS
    {
        public long game_id;
        public string team_id;
    }

    [System.Serializable]
    public struct App
    {
        public string binary_name;
        public string bundle_id;
    }
}
