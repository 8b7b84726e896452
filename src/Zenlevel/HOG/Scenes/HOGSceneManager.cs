/*
 * Loads scenes one at a time from a shared queue, keeping players informed through start, progress
 * and finish signals. Load and LoadAdditive only enqueue SceneLoadingRef entries and start
 * LoadingCoroutine if it is not already running; that coroutine drains the queue in order. For
 * each entry it first fetches the scene's asset bundle, then runs LoadScene, which drives the
 * dependency operations before loading the scene. Progress is reported on one scale: bundle and
 * dependency work cover up to 0.9, and scene activation fills the rest up to 1.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using Zenlevel.AssetBundle;
using Zenlevel.HOG.Audio;
using Zenlevel.HOG.GameSession;
using Zenlevel.HOG.Logging;
using Zenlevel.HOG.Messaging;
using Zenlevel.HOG.StateMachine;
using Zenlevel.Logging;


namespace Zenlevel.HOG.Scenes
{
	/// <summary>
	/// Single shared loader; every request goes through one queue, so scene loads never overlap.
	/// </summary>
	public class HOGSceneManager : ASingleton<HOGSceneManager>
	{
        /// <summary>
        /// Share of the progress bar given to scene activation. Async loading reports 0.9 + p *
        /// 0.1, so an operation at 0.5 shows 0.95.
        /// </summary>
        private const float INITIALIZATION_PROGRESS_PERCENTAGE = 0.1f;

        /// <summary>
        /// Reads Unity's active scene, which is not changed by additive loads here, so it keeps
        /// naming the scene most recently loaded in single mode.
        /// </summary>
        public string CurrentScene
        {
            get
            {
                return SceneManager.GetActiveScene().name;
            }
        }

        /// <summary>
        /// Non-null while the loading loop runs; Load and LoadAdditive check it so only one loop
        /// ever runs. The loop clears it when the queue empties.
        /// </summary>
        private IEnumerator loadCoroutine = null;
        /// <summary>
        /// The head entry stays in the queue while it loads and is removed only when finished.
        /// </summary>
        private readonly Queue<SceneLoadingRef> loadQueue = new Queue<SceneLoadingRef>();


        /// <summary>
        /// Queues an optional loader scene, then the target scene. Both load in single mode, so the
        /// loader replaces the current scene and the target then replaces the loader.
        /// </summary>
        public void Load(string scene, System.Action done = null, ISceneLoaderAsyncOp[] dependenciesOp = null, bool autoUnloadBundle = false, string loaderScene = "Loader", string goTbDeleted = "_local")
        {
            if (!string.IsNullOrEmpty(loaderScene))
            {
                // The loader scene loads synchronously, keeps its bundle, and has no dependencies
                // or callback.
                Register( new SceneLoadingRef()
                {
                    Name = loaderScene,
                    AutoUnloadBundle = false,
                    Async = false,
                    IsLoaderSceen = true
                });
            }

            Register(new SceneLoadingRef()
                     {
                         Name = scene,
                         AutoUnloadBundle = autoUnloadBundle,
                         Dependencies = dependenciesOp,
                         OnSceneLoaded = () =>
                         {
                             // Before done runs, it removes the named object that survived the
                             // load, "_local" by default.
                             DeleteGOAfterSceneLoaded(goTbDeleted);

                             if (done != null)
                             {
                                 done();
                             }
                         }
                    });

            // If a loop is already running, the new entries are picked up when earlier ones
            // finish.
            if (loadCoroutine == null)
            {
                StartCoroutine(loadCoroutine= LoadingCoroutine());
            }
        }

        /// <summary>
        /// Additive loads add no loader scene and remove no object. The callback is stored as is,
        /// and the bundle is unloaded after loading unless told otherwise.
        /// </summary>
        public void LoadAdditive( string scene, System.Action done = null, ISceneLoaderAsyncOp[] dependenciesOp = null, bool autoUnloadBundle = true)
        {
            Register(new SceneLoadingRef()
                     {
                         Name = scene,
                         Additive = true,
                         AutoUnloadBundle = autoUnloadBundle,
                         Dependencies = dependenciesOp,
                         OnSceneLoaded = done
                    });

            if (loadCoroutine == null)
            {
                StartCoroutine(loadCoroutine = LoadingCoroutine());
            }
        }

        /// <summary>
        /// Runs immediately and bypasses the queue, so it can overlap a queued load. It also does
        /// not wait for the unload to finish.
        /// </summary>
        public void Unload(string sceneName, bool unloadAssetBundle = true)
        {
            SceneManager.UnloadSceneAsync(sceneName);

            if (unloadAssetBundle)
            {
                AssetBundleManager.UnloadBundle(AssetBundleLoader.GetBundleNameForAsset<Scene>(sceneName), false);
            }
        }

        public void DeleteGOAfterSceneLoaded(string  goName = "LoaderHolder")
        {
            // Time is frozen while the object is destroyed and set back to exactly 1 afterwards.
            // Any earlier time scale, such as a pause, is not restored.
            Time.timeScale = 0; //To prevent some script are executed when the go is deleted

            GameObject loaderHolder = GameObject.Find(goName);

            if (loaderHolder != null)
            {
                DestroyImmediate(loaderHolder);
            }

            Time.timeScale = 1;
        }

        /// <summary>
        /// Handles one queued entry per pass: bundle, then dependencies and scene, then optional
        /// bundle unload and dequeue. It exits and clears loadCoroutine once the queue is empty.
        /// </summary>
        private IEnumerator LoadingCoroutine()
        {
            SceneLoadingRef sceneInLoading = null;

            while (true)
            {
                if (loadQueue.Count > 0)
                {
                    // Peek, not Dequeue, so entries registered during this load join behind it.
                    sceneInLoading = loadQueue.Peek();
                    Signals.Get<SceneLoadStartedSignal>().Dispatch(sceneInLoading.Name);
                    Signals.Get<SceneLoadProgressSignal>().Dispatch(sceneInLoading.Name, 0.0f);
                    sceneInLoading.LoadBundle();
                    // Lets the bundle request make a frame of progress before polling.
                    yield return null;
                }

                // Waits for the scene's bundle.
                while (!sceneInLoading.IsSceneBundleReady)
                {
                    // During the bundle wait, dependencies have not started, so the reported value
                    // is (bundle + dependencies) / 2.
                    Signals.Get<SceneLoadProgressSignal>().Dispatch(sceneInLoading.Name, sceneInLoading.TotalLoadingProgress);
                    yield return null;
                }
                // Waits for the whole scene load, including the OnSceneLoaded callback.
                yield return StartCoroutine(LoadScene(sceneInLoading));
                Signals.Get<SceneLoadProgressSignal>().Dispatch(sceneInLoading.Name,  1.0f);
                Signals.Get<SceneLoadFinishedSignal>().Dispatch(sceneInLoading.Name);
                // One frame passes after the finished signal before the bundle can be unloaded.
                yield return null;

                if (sceneInLoading.AutoUnloadBundle)
                {
                    sceneInLoading.UnloadBundle();
                }

                // Dequeue happens only after the finished signal and the unload, so the head stays
                // the active entry throughout.
                loadQueue.Dequeue();


                if (loadQueue.Count == 0)
                {
                    loadCoroutine = null;
                    break;
                }
            }
        }

		private void Register(SceneLoadingRef scene)
		{
			loadQueue.Enqueue(scene);
		}


		/// <summary>
		/// Runs each dependency in array order, one at a time, then loads the scene asynchronously
		/// or synchronously. It then invokes the callback and marks the entry Done.
		/// </summary>
		private IEnumerator LoadScene(SceneLoadingRef scene)
		{
		    if (scene.Dependencies != null)
		    {
		        scene.InternalLoadingState = InnerLoadingStepState.LoadingDependencies;
                for (int i = 0; i < scene.Dependencies.Length; i++)
                {
                    var dependency = scene.Dependencies[i];
                    dependency.Start();
                    while (!dependency.IsDone())
                    {
                        dependency.Update();
                        // The bundle is ready here, so the value is (1 + average dependency
                        // progress) / 2 * 0.9. With dependencies at 0.5 on average, it reports (1
                        // + 0.5) / 2 * 0.9 = 0.675.
                        Signals.Get<SceneLoadProgressSignal>().Dispatch(scene.Name, scene.TotalLoadingProgress * 0.9f);
                        yield return null;
                    }
                    Signals.Get<SceneLoadProgressSignal>().Dispatch(scene.Name, scene.TotalLoadingProgress * 0.9f);
                }
		    }

		    scene.InternalLoadingState = InnerLoadingStepState.LoadingScene;

			if (scene.Async)
			{
				var loadLevelOperation = new SceneLoadAsyncOperation(scene);
				// With activation held back, Unity's progress stops at 0.9 until activation is
				// allowed. The loop therefore exits at 0.9 and reports 0.99.
				while (!loadLevelOperation.IsDone() && loadLevelOperation.Progress < 0.9f)
				{
				    Signals.Get<SceneLoadProgressSignal>().Dispatch(scene.Name, 0.9f + loadLevelOperation.Progress * INITIALIZATION_PROGRESS_PERCENTAGE);
                    yield return null;
				}

                Signals.Get<SceneLoadProgressSignal>().Dispatch(scene.Name, 0.9f + loadLevelOperation.Progress * INITIALIZATION_PROGRESS_PERCENTAGE);

				// Allows activation only after the bar is near full. The end-of-frame wait lets
				// that value show before reporting 1.
				loadLevelOperation.AlmostDone();
				yield return new WaitForEndOfFrame();
				Signals.Get<SceneLoadProgressSignal>().Dispatch(scene.Name, 1);

				while (!loadLevelOperation.IsDone())
				{
					yield return null;
				}

				// Dependencies get their Done call only on the async path, after the scene is
				// fully active. This is when the UI loader opens its screens.
				if (scene.Dependencies != null)
				{
					for (int i = 0; i < scene.Dependencies.Length; i++)
					{
						var dependency = scene.Dependencies[i];
						dependency.Done();
					}
				}

				loadLevelOperation.Done();
			}
			else
			{
				// Synchronous path, used by the loader scene. No dependency Done hooks run here.
				SceneManager.LoadScene(scene.Name, scene.Additive ? LoadSceneMode.Additive : LoadSceneMode.Single);
			}

			if (scene.OnSceneLoaded != null)
			{
				scene.OnSceneLoaded();
			}

			// Gives async-loaded scenes a frame to settle before the entry is marked Done.
			if (scene.Async)
			{
				yield return new WaitForEndOfFrame();
			}

            scene.InternalLoadingState = InnerLoadingStepState.Done;
		}
    }
    /// <summary>
    /// Wraps Unity's async scene load with activation held back until AlmostDone. A null operation
    /// counts as finished with progress 0.
    /// </summary>
    internal class SceneLoadAsyncOperation
    {
        protected AsyncOperation asyncOp;

        public SceneLoadAsyncOperation(SceneLoadingRef scene)
        {
            // Loading starts as soon as this object is constructed.
            asyncOp = SceneManager.LoadSceneAsync(scene.Name, scene.Additive ? LoadSceneMode.Additive : LoadSceneMode.Single);
            if (asyncOp != null)
            {
                asyncOp.allowSceneActivation = false;
            }
        }

        public float Progress
        {
            get
            {
                return asyncOp == null ? 0 : asyncOp.progress;
            }
        }

        public bool IsDone()
        {
            if (asyncOp == null)
            {
                return true;
            }

            return asyncOp.isDone;
        }

        /// <summary>
        /// Lets the held-back scene activate, which allows isDone to become true.
        /// </summary>
        public void AlmostDone()
        {
            if (asyncOp == null)
            {
                return;
            }

            asyncOp.allowSceneActivation = true;
        }

        /// <summary>
        /// Drops the reference; later IsDone calls then return true.
        /// </summary>
        public void Done()
        {
            asyncOp = null;
        }
    }
    /// <summary>
    /// One queued scene request with its bundle and dependency progress.
    /// </summary>
    internal class SceneLoadingRef
    {
        public float SceneBundleLoadingProgress { get; private set; }
        public bool IsSceneBundleReady { get { return SceneBundleLoadingProgress >= 1; } }

        /// <summary>
        /// Bundle and dependencies count equally. A bundle at 0.4 with no dependencies gives (0.4 +
        /// 1) / 2 = 0.7.
        /// </summary>
        public float TotalLoadingProgress { get { return (SceneBundleLoadingProgress + DependenciesLoadingProgress) / 2; } }
        public float DependenciesLoadingProgress
        {
            get
            {
                // No dependencies counts as complete, so the total still reaches 1.
                if (Dependencies == null)
                {
                    return 1;
                }

                float sum = 0;
                var count = Dependencies.Length;
                for (int i = 0; i < count; i++)
                {
                    sum += Dependencies[i].Progress;
                }

                return sum / count;
            }
        }

        public bool IsLoaderSceen = false;
        public string Name;
        /// <summary>
        /// Defaults to async. Only the loader scene entry turns this off.
        /// </summary>
        public bool Async = true;
        public bool Additive = false;
        public bool AutoUnloadBundle = false;
        public InnerLoadingStepState InternalLoadingState;

        public System.Action OnSceneLoaded;
        public ISceneLoaderAsyncOp[] Dependencies;

        private string bundleName;

        /// <summary>
        /// Sets progress to 1 right away when the scene has no bundle or the bundle is already
        /// downloaded. Otherwise the download callbacks update it, setting 1 when the download
        /// completes.
        /// </summary>
        public void LoadBundle()
        {
            bundleName = AssetBundleLoader.GetBundleNameForAsset<Scene>(Name);
            // A scene in no bundle is built into the player, so it is ready at once.
            if (bundleName == null)
            {
                SceneBundleLoadingProgress = 1;
                return;
            }

            if (AssetBundleLoader.IsBundleDownloaded(bundleName, true))
            {
                SceneBundleLoadingProgress = 1;
                return;
            }

            AssetBundleManager.DownloadBundle(bundleName, AssetBundleManager.BundleUnloadMode.NotUnload,
                m => SceneBundleLoadingProgress = 1,
                (m, f) => SceneBundleLoadingProgress = f,
                null);
        }

        public void UnloadBundle()
        {
            // Resetting to 0 makes IsSceneBundleReady false again if this entry is ever loaded
            // again.
            SceneBundleLoadingProgress = 0;
            if (bundleName == null)
            {
                return;
            }

            AssetBundleManager.UnloadBundle(bundleName, false);
        }
    }
}
