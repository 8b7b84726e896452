/*
 * Holds the restriction state of one feature as a set of string keys plus an optional config
 * asset; the feature counts as restricted while any key remains or the config reports a
 * restriction.
 */
using System.Collections.Generic;
using Zenlevel.HOG.Logging;
using Zenlevel.Logging;
using UnityEngine;

namespace Zenlevel.HOG.RestrictionSystem
{
    public class RestrictionVO
    {
        public RestrictableFeature Feature { get; private set; }
        public RestrictableFeatureConfig Config { get; private set; }
        /// <summary>
        /// Being a set, repeated Restrict calls with one key count once, and one Unrestrict clears
        /// that key.
        /// </summary>
        private HashSet<string> restrictionKeys;

        public RestrictionVO(RestrictableFeature feature, RestrictableFeatureConfig config = null)
        {
            Feature = feature;
            Config = config;
            restrictionKeys = new HashSet<string>();
        }

        public bool IsRestricted
        {
            get
            {
                if (Config != null)
                {
                    // Keys are checked first; Config.IsRestricted is only evaluated when no key is
                    // held.
                    return restrictionKeys.Count > 0 || Config.IsRestricted;
                }

                return restrictionKeys.Count > 0;
            }
        }

        public void Restrict(string key)
        {
            restrictionKeys.Add(key);
        }

        public void Unrestrict(string key)
        {
            // An unknown key only logs a warning; the Remove that follows then changes nothing.
            if (!restrictionKeys.Contains(key))
            {
                HogLog.LogWarning("Feature " + Feature + " has no restriction for key " + key + "!", LogChannel.Restrictions);
            }

            restrictionKeys.Remove(key);
        }
    }
}
