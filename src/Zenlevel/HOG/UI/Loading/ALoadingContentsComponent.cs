/*
 * Base for loading-screen contents that switch on LoadingScreenState. It holds a progress bar, an
 * optional percent label and a CanvasGroup, and leaves state changes and closing (Flush) to
 * subclasses.
 */
using Zenlevel.HOG.Messaging;
using UnityEngine;
using UnityEngine.UI;

namespace Zenlevel.HOG.UI.Loading {

    public abstract class ALoadingContentsComponent : AStateBasedElement<LoadingScreenStateConfigEntry, LoadingScreenState>
    {
        [SerializeField]
        protected Slider loadingBar;

        [SerializeField]
        protected Text loadPercentLabel;

        [SerializeField]
        protected CanvasGroup group;

        public bool IsEnabled {get{return gameObject.activeSelf;}} 

        /// <summary>
        /// Takes progress as a fraction: the bar gets it unchanged and the label rounds up, so
        /// 0.423 shows "43%". Only the label may be left unassigned.
        /// </summary>
        public virtual void SetProgress(float percent)
        {
            loadingBar.value = percent;
            if (loadPercentLabel != null)
            {
                loadPercentLabel.text = string.Format("{0}%", Mathf.CeilToInt(percent*100)); 
            }
            
        }

        public abstract void SetLoadingState(LoadingScreenState state);

        public abstract void Flush();
    }
}
