/*
 * Serializable settings for a dialog: its priority, whether it hides when it loses the foreground,
 * whether it is a popup, and whether prefab-set values should be suppressed. The protected fields
 * keep the values Unity serializes, and the properties read and write those fields.
 */
using System;
using UnityEngine;

namespace Zenlevel.HOG.UI
{
    [Serializable]
    public class DialogProperties : IDialogProperties
    {
        [SerializeField]
        protected bool hideOnForegroundLost;

        [SerializeField]
        protected DialogPriority dialogPriority;

        [SerializeField]
        protected bool isPopup;

        /// <summary>
        /// Defaults to ForceForeground priority and no hiding on foreground loss. The constructors
        /// never touch isPopup, so it stays false unless it is set.
        /// </summary>
        public DialogProperties(bool suppressPrefabProperties = false)
        {
            DialogPriority = DialogPriority.ForceForeground;
            HideOnForegroundLost = false;
            SuppressPrefabProperties = suppressPrefabProperties;
        }

        public DialogProperties(DialogPriority priority, bool hideOnForegroundLost = false, bool suppressPrefabProperties = false)
        {
            DialogPriority = priority;
            HideOnForegroundLost = hideOnForegroundLost;
            SuppressPrefabProperties = suppressPrefabProperties;
        }


        public DialogPriority DialogPriority            
        { 
            get 
            { 
                return dialogPriority; 
            } 

            set 
            { 
                dialogPriority = value; } 
        }

        public bool HideOnForegroundLost           
        { 
            get 
            { 
                return hideOnForegroundLost; 
            } 

            set 
            { 
                hideOnForegroundLost = value; 
            } 
        }

        /// <summary>
        /// An auto-property with no SerializeField, so Unity does not serialize it and it can only
        /// be set from code.
        /// </summary>
        public bool SuppressPrefabProperties { get; set; }

        public bool IsPopup
        {
            get 
            { 
                return isPopup; 
            }

            set 
            { 
                isPopup = value; 
            }
        }
    }
}
