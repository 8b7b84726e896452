using DG.Tweening;
using UnityEngine;
using Zenlevel.HOG.UI;

namespace Zenlevel.HOG.DialogueSystem
{
    /// <summary>
    /// Base class used only for playing transition animations between dialogueboxes
    /// </summary>
    public abstract class ACharacterTransition : ScriptableObject
    {

        /// <summary>
        /// Tween length in seconds, used by each subclass.
        /// </summary>
        public float Duration;

        /// <param name="dialogueBoxComponent">A helper class for animating the dialog box</param>
        public abstract Tween Animate(DialogueBoxComponent dialogueBoxComponent);
    }
}
