/*
 * Serializable config entry that pairs a key of type T with a list of GameObjects. The empty
 * non-generic base lets entries with different key types share one common type.
 */
using Zenlevel.HOG.Config;
using System;
using System.Collections.Generic;
using Logger = Zenlevel.Logging.HogLog;
using UnityEngine;


namespace Zenlevel.HOG.UI {
    [Serializable]
    public abstract class AStateBasedConfigEntry<T> : AStateBasedConfigEntry {
        [SerializeField]
        private T key;

        [SerializeField]
        private List<GameObject> elements;

        public List<GameObject> Elements {
            get { return elements; }
        }

        public T Key {
            get { return key; }
        }
    }

    public abstract class AStateBasedConfigEntry {
    }
}
