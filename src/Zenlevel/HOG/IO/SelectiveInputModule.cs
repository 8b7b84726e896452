/*
 * Lets the standard UI input module run as usual until Block is set; from then on, UI events are
 * processed only in frames where the current pointer or touch position hits an object tagged
 * UIBlockerException.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Zenlevel.HOG.IO
{
    public class SelectiveInputModule : StandaloneInputModule 
    {
        public bool Block { get; set; }

        public override void Process()
        {
            if (!Block)
            {
                base.Process();
                return;
            }

            Predicate<GameObject> condition = x => x.CompareTag("UIBlockerException");
            GameObject obj = ASingleton<InputManager>.Instance.GetGameObjectUnderInputPos(ASingleton<InputManager>.Instance.InputPosition, condition);

            if (obj != null)
            {
                base.Process();
            }
        }
    }
}
