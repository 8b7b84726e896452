/*
 * Moves a slider with SceneLoadProgressSignal, subscribing in Start and unsubscribing in
 * OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;
using Zenlevel.HOG.Scenes;
using Zenlevel.HOG.Messaging;

namespace Zenlevel.HOG.UI
{
    public class LoadingProgressUI : MonoBehaviour
    {
        [SerializeField] private Slider slider;

        private void Start()
        {
            Signals.Get<SceneLoadProgressSignal>().AddListener(ShowProgress);
        }

        private void ShowProgress(string sceneName, float progress)
        {
            // Progress reported for the scene that is already current is ignored, so only a scene
            // being loaded moves the slider.
            if (sceneName != ASingleton<HOGSceneManager>.Instance.CurrentScene)
            {
                slider.value = progress;
            }
        }

        private void OnDestroy()
        {
            Signals.Get<SceneLoadProgressSignal>().RemoveListener(ShowProgress);
        }
    }
}
