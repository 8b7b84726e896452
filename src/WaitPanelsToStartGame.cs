/*
 * Waits for the first LoadSessionAssetsSignal, unsubscribes, then polls Stems every frame until
 * all screens report loaded, dispatches GameSessionAssetsLoadedSignal and destroys its own
 * GameObject; the started flag keeps a second coroutine from starting.
 */
using UnityEngine;
using System.Collections;
using Zenlevel.HOG.Messaging;
using Zenlevel.HOG.GameSession;
using Zenlevel.HOG.UI;


public class WaitPanelsToStartGame : MonoBehaviour {

    public ScreenStemGroup Stems;

    void Awake() {
        Signals.Get<LoadSessionAssetsSignal>().AddListener(OnLoadRequest);
    }

    void OnLoadRequest() {
        Signals.Get<LoadSessionAssetsSignal>().RemoveListener(OnLoadRequest);
        if (!started) {
            StartCoroutine(WaitForAssetsLoad());
        }
        started = true;
    }

    IEnumerator WaitForAssetsLoad() {
        while (!Stems.AllScreensLoaded) {
            yield return null;
        }
        Signals.Get<GameSessionAssetsLoadedSignal>().Dispatch();
        Destroy(gameObject);
    }

    bool started = false;

   

}
