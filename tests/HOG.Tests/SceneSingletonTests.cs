// A scene-placed singleton outlives a single-mode scene load; the copy the new scene brings removes itself.
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Zenlevel.HOG.Network;

public class SceneSingletonTests
{
    [Fact]
    public void PlacedSingletonSurvivesSceneLoad()
    {
        // The watcher is added while its parent is inactive, so its Awake runs only when Managers
        // is turned on, with its scene parent already in place.
        var managers = new GameObject("Managers");
        managers.SetActive(false);
        new GameObject("Watcher").transform.SetParent(managers.transform);
        var watcher = managers.transform.Find("Watcher").gameObject.AddComponent<NetworkAvailabilityWatcher>();
        managers.SetActive(true);

        SceneManager.LoadScene("Metagame");
        EngineLoop.Frame(1f / 60f);
        var duplicate = new GameObject("Watcher").AddComponent<NetworkAvailabilityWatcher>();
        EngineLoop.Frame(1f / 60f);

        Assert.Equal("Metagame", SceneManager.GetActiveScene().name);
        // Unity's overloaded == treats a destroyed object as null, hence these checks instead of
        // Assert.Null: the Managers root and the second watcher are gone, while the first watcher
        // remains Instance.
        Assert.True(managers == null);
        Assert.Same(watcher, NetworkAvailabilityWatcher.Instance);
        Assert.True(duplicate == null);
    }
}
