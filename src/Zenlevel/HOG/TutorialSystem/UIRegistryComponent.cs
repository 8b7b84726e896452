/*
 * Puts its GameObject into ModelManager's UIElementRegistry under elementId, on Start when
 * registerOnStart is set or whenever Register is called, and removes it on destroy; isRegistered
 * makes repeated calls no-ops.
 */
using System;

using UnityEngine;

using Zenlevel.HOG.Model;

namespace Zenlevel.HOG.TutorialSystem
{
    public class UIRegistryComponent : MonoBehaviour
    {
        [SerializeField]
        string elementId;
        [SerializeField]
        bool registerOnStart;

        bool isRegistered;

        public string ElementId
        {
            get { return elementId; }
            set { elementId = value; }
        }

        void Awake()
        {
            if (string.IsNullOrEmpty(elementId))
            {
                // Example: an instance with no id named PlayButton(Clone) gets the id PlayButton.
                elementId = gameObject.name.Replace("(Clone)", string.Empty);
            }
        }

        void Start()
        {
            if (registerOnStart)
            {
                Register();
            }
        }

        /// <summary>
        /// Ignored while registered, so the id used to unregister matches the key that was added.
        /// </summary>
        public void SetElementID(string elementID)
        {
            if (isRegistered)
            {
                return;
            }

            elementId = elementID;
        }

        public void Register()
        {
            if (isRegistered)
            {
                return;
            }

            ModelManager.Instance.UIElementRegistry.RegisterElement(elementId, gameObject);
            isRegistered = true;
        }

        public void Unregister()
        {
            if (!isRegistered)
            {
                return;
            }

            // Passing the GameObject lets the registry skip removal when another object owns this
            // id.
            ModelManager.Instance.UIElementRegistry.UnregisterElement(elementId, gameObject);
            isRegistered = false;
        }

        void OnDestroy()
        {
            Unregister();
        }
    }
}
