/*
 * Tracks one bundle through its download states while a driver advances it step by step.
 * ScheduleDownload stores the operation and dependencies, Download moves the operation one step
 * per call, ProcessDownload settles the outcome and RaiseProcessCompletionCallbacks reports it.
 * Dependencies are other references of the same type: this one subscribes to their OnDownloaded to
 * count down how many are still missing, and it folds their progress into its own. Two counters,
 * direct registrations and holders among dependent bundles, keep the loaded bundle alive, and
 * disposal unloads it only when both reach zero. Stopping takes two steps: StopDownload flags the
 * reference, and MarkAsStoppedAndRaiseCallback finishes the stop once the operation is done.
 */
using UnityEngine;
using System;

namespace Zenlevel.AssetBundle
{
    /// <summary>
    /// Tracks the download state of a single bundle and its dependencies and raises the related callbacks.
    /// </summary>
    public class AssetBundleDownloadReference : IAssetBundleDownloadCallback
    {

        #region Fields and Properties

        /// <summary>
        /// OnDisposed is raised on disposal and clears all six events, including itself, after it
        /// fires.
        /// </summary>
        public event Action<AssetBundleManifest> OnStopped;
        public event Action<AssetBundleManifest> OnDisposed;
        public event Action<AssetBundleManifest> OnDownloaded;
        public event Action<AssetBundleManifest> OnFailed;
        public event Action<AssetBundleManifest, string> OnCrashed;
        public event Action<AssetBundleManifest, float> OnProgress;

        /// <summary>
        /// Null while no operation is stored; otherwise the current operation's error text, which
        /// ProcessDownload treats as a crash when it is not empty.
        /// </summary>
        public string Error { get { return downloadOp == null ? null : downloadOp.Error; } }
        public string BundleName { get { return Manifest == null ? "unknown" : Manifest.FullName; } }
        public uint LoadingTries { get { return loadingTries; } }

        public bool LoadDependencies            { get; private set; }
        public bool DownloadInForeground        { get; private set; }
        public bool Force3GDownload             { get; private set; }
        public uint TimesScheduled              { get; private set; }
        public AssetBundleDownloadReference.Status DownloadingStatus { get; private set; }
        public AssetBundleLoader.LocalBundleStorageState StorageState { get; private set; }

        /// <summary>
        /// tbDisposedAll doubles as a flag: null means no disposal was requested, and once
        /// MarkTbDisposed sets it, its value is the unloadAllObjects argument used later.
        /// </summary>
        public bool IsTbDisposed       { get { return tbDisposedAll != null; } }
        public bool IsLoadingAssets         { get { return assetsLoading > 0; } }
        /// <summary>
        /// A driver may start the operation only when this reference is scheduled and every
        /// dependency counted in dependenciesTbLoaded has raised OnDownloaded.
        /// </summary>
        public bool IsFree2PerformDownloadOp{ get { return IsScheduled && AreAllDependenciesLoaded; } }
        public bool AreAllDependenciesLoaded{ get { return dependenciesTbLoaded == 0; } }

        public bool IsScheduled             { get { return DownloadingStatus == AssetBundleDownloadReference.Status.Scheduled; } }
        public bool IsDownloadingOrDownloaded { get { return IsScheduled || IsDownloading || IsDownloaded; } }
        public bool IsActive                { get { return DownloadingStatus != AssetBundleDownloadReference.Status.None; } }
        public bool IsDownloading           { get { return DownloadingStatus == AssetBundleDownloadReference.Status.Downloading; } }
        public bool IsDownloaded            { get { return DownloadingStatus == AssetBundleDownloadReference.Status.Downloaded; } }
        public bool IsCrashed               { get { return DownloadingStatus == AssetBundleDownloadReference.Status.Crashed; } }
        public bool IsFailed                { get { return DownloadingStatus == AssetBundleDownloadReference.Status.Failed; } }
        public bool IsStopped               { get { return DownloadingStatus == AssetBundleDownloadReference.Status.Stopped; } }
        public bool WasFlaggedTbStopped     { get { return flaggedTbStopped; } }

        /// <summary>
        /// Holds the Time.realtimeSinceStartup value, in seconds, of the latest restart; Reset sets
        /// it to -1.
        /// </summary>
        private float lastMsRetry;
        /// <summary>
        /// Counts restarts since the last successful download or completed stop; CanRetryDownload
        /// compares it against its limit.
        /// </summary>
        private uint loadingTries;
        /// <summary>
        /// Counts the dependencies this reference still waits for; DependencyLoaded lowers it.
        /// </summary>
        private uint dependenciesTbLoaded;
        private float loadingProgress;
        private bool flaggedTbStopped;
        /// <summary>
        /// Counts asset loads in flight; SetAssetLoadOperation raises and lowers it.
        /// </summary>
        private int assetsLoading;
        private bool? tbDisposedAll;
        /// <summary>
        /// isBeingReferencedBy counts dependent bundles that hold this one, and
        /// timesRegisteredForDownload counts direct registrations; the bundle is unloaded only when
        /// their sum drops to zero.
        /// </summary>
        private int isBeingReferencedBy;
        private int timesRegisteredForDownload;

        private UnityEngine.AssetBundle assetBundle;
        private AssetBundleDownloadReference[] dependencies;

        private AssetBundleAsyncLoadBundleOp downloadOp;

        public readonly AssetBundleManifest Manifest;

        #endregion

        #region Public methods

        /// <summary>
        /// Reset leaves the reference idle with an empty dependency array, so every loop over
        /// dependencies works before ScheduleDownload is called.
        /// </summary>
        public AssetBundleDownloadReference(AssetBundleManifest manifest)
        {
            Manifest = manifest;
            Reset();
        }

        /// <summary>
        /// With the flag set, a dependency that is only scheduled or downloading also counts;
        /// without it, only finished downloads count. An empty dependency list yields true.
        /// </summary>
        public bool AreDependenciesLoaded(bool accountScheduledAndInprogress = false)
        {
            var allLoaded = true;

            for (int i = 0; i < dependencies.Length; i++)
            {
                var currDependency = dependencies[i];

                allLoaded &= accountScheduledAndInprogress ?
                    currDependency.IsDownloadingOrDownloaded : 
                    currDependency.IsDownloaded;
            }

            return allLoaded;
        }

        /// <summary>
        /// Example: with maxTrialsAllowed 10, a reference at loadingTries 10 may still retry, and
        /// the restart lifts it to 11, after which this returns false. A negative timeout skips the
        /// wait; otherwise the last restart must lie more than timeoutInSec seconds back.
        /// </summary>
        public bool CanRetryDownload(uint maxTrialsAllowed, float timeoutInSec = -1f)
        {
            return AutoRetry 
                && loadingTries <= maxTrialsAllowed 
                && (timeoutInSec < 0f || Time.realtimeSinceStartup - lastMsRetry > timeoutInSec);
        }

        /// <summary>
        /// "Soft-Stop" mode in which the download is flagged as stopping and the control returns to the caller when it finishes.
        /// </summary>
        /// <param name="autoRetry">If it should (or not) retry when some noo-permanent error happens</param>
        public void StopDownload(bool autoRetry, bool stopDependencies = true)
        {
            // Only a scheduled or downloading reference can be stopped, and only once: a second
            // call returns while the flag is still set.
            if((!IsScheduled && !IsDownloading) || flaggedTbStopped) { return; }

            flaggedTbStopped = true;
            AutoRetry = autoRetry;
            DownloadingStatus = Status.Stopping;

            // The operation is asked to stop but may finish later; WasDownloadStopped reports when
            // it has.
            if ( downloadOp != null && downloadOp.InProgress )
            {
                downloadOp.Stop(null);
            }

            if(stopDependencies)
            {
                // Dependencies are stopped with stopDependencies false, so the stop reaches one
                // level down and not the whole tree.
                for (int i = 0; i < dependencies.Length; i++)
                {
                    dependencies[i].StopDownload(autoRetry, false);
                }
            }
        }

        public bool WasDownloadStopped()
        {
            // Returns true once the flag is set and the operation reports done, which tells the
            // driver to call MarkAsStoppedAndRaiseCallback.
            return WasFlaggedTbStopped && downloadOp != null && downloadOp.IsDone();
        }

        public void MarkAsStoppedAndRaiseCallback()
        {
            // Skips references that are already stopped or were never flagged, so OnStopped fires
            // once per stop.
            if(IsStopped || !WasFlaggedTbStopped) { return; }

            // The retry counter starts over, so a later restart gets the full allowance again.
            loadingTries = 0;
            DownloadingStatus = Status.Stopped;
            RaiseStop(Manifest);

            if(downloadOp != null)
            {
                downloadOp.Reset();
            }
        }

        /// <summary>
        /// Returns the fields to their idle values; TimesScheduled, AutoRetry, assetsLoading and
        /// the event subscriptions are not touched here.
        /// </summary>
        private void Reset()
        {
            LoadDependencies            = false;
            timesRegisteredForDownload  = 0;
            isBeingReferencedBy         = 0;
            tbDisposedAll               = null;
            flaggedTbStopped            = false;
            lastMsRetry                 = -1f;
            Force3GDownload             = false;
            StorageState                = AssetBundleLoader.LocalBundleStorageState.Unknown;
            dependenciesTbLoaded        = 0;
            DownloadingStatus           = Status.None;
            assetBundle                 = null;
            DownloadInForeground        = false;
            loadingProgress             = 0;
            loadingTries                = 0;

            // A running operation is stopped and an idle one is reset; either way, the operation
            // reference itself is kept.
            if(downloadOp != null)
            {
                if (downloadOp.InProgress)
                {
                    downloadOp.Stop(null);
                }
                else
                {
                    downloadOp.Reset();
                }
            }

            // Uses an empty array rather than null, so the loops over dependencies run zero times.
            dependencies = new AssetBundleDownloadReference[0];
        }
        /// <summary>
        /// Carries out a disposal deferred through MarkTbDisposed, passing the stored flag as
        /// unloadAllObjects; returns false when no disposal was requested.
        /// </summary>
        public bool DisposeAndRaiseCallbacks()
        {
            return tbDisposedAll != null && DisposeAndRaiseCallbacks((bool)tbDisposedAll);
        }
        private bool DisposeAndRaiseCallbacks(bool unloadAllObjects, bool disposingReference = false)
        {
            // An idle reference, with status None, has nothing to release.
            if(!IsActive) { return false; }

            if (!disposingReference)
            {
                // A bundle that was only pulled in as a dependency has no direct registration to
                // release; it is freed through its parent's disposal instead.
                if (timesRegisteredForDownload <= 0)
                {
                    Debug.LogWarning(string.Format("The bundle '{0}' was never directly downloaded (but was as dependency of another bundle). PLease call dispose on it's parent reference.", BundleName));
                    return false;
                }

                // The request is cleared first, so calling DisposeAndRaiseCallbacks() again
                // without a new MarkTbDisposed does nothing.
                tbDisposedAll = null;

                // Each dependency loses one holder and stops notifying this reference; a
                // dependency whose holders reach zero unloads itself.
                for (int i = 0; i < dependencies.Length; i++)
                {
                    var currDependency = dependencies[i];
                    currDependency.OnDownloaded -= DependencyLoaded;
                    currDependency.DisposeAndRaiseCallbacks(unloadAllObjects, true);
                }

                timesRegisteredForDownload--;
            }
            else { isBeingReferencedBy--; }

            // While another direct registration or a dependent bundle still holds it, the bundle
            // stays loaded. Example: registered twice and held by one parent, the first dispose
            // leaves 1 + 1 and returns false.
            if(timesRegisteredForDownload + isBeingReferencedBy > 0) { return false; }

            if (null != assetBundle)
            {
                // Unload releases the bundle data, and with unloadAllObjects also the assets
                // loaded from it, before the bundle object is destroyed.
                assetBundle.Unload(unloadAllObjects);
                UnityEngine.Object.Destroy(assetBundle);
            }

            // Reset runs before RaiseDispose, so OnDisposed handlers see an idle reference.
            Reset();
            RaiseDispose(Manifest);

            return true;
        }

        /// <summary>
        /// Registers one more user of an existing reference; the new options overwrite the old
        /// ones, while the operation and the dependencies stay as they are.
        /// </summary>
        public void ReferenceDownload(bool inForeground, bool force3GDownload, bool autoRetryIfCrashes, bool loadDependencies)
        {
            if (IsDownloading)
            {
                // The warning fires once, when the count reaches exactly four; TimesScheduled is
                // never lowered.
                if(++TimesScheduled == 4)
                {
                    Debug.LogWarning(string.Format("You have scheduled the bundle '{0}' more than 3 times already! Consider leaving it in memory to avoid IO performance drop", BundleName));
                }
            }

            Force3GDownload = force3GDownload;
            DownloadInForeground = inForeground;
            AutoRetry = autoRetryIfCrashes;
            timesRegisteredForDownload++;
            LoadDependencies = loadDependencies;

            if(!LoadDependencies) { return; }

            for (int i = 0; i < dependencies.Length; i++)
            {
                var dependency = dependencies[i];

                // Every dependency gains a holder whether or not it is downloaded; the decrement
                // in that dependency's own disposal balances it.
                dependency.isBeingReferencedBy++;

                if(dependency.IsDownloaded) { continue; }

                if(!IsDownloaded) { continue; }

                dependenciesTbLoaded++;

                dependency.OnDownloaded += DependencyLoaded;
            }
        }
        /// <summary>
        /// Accepted only from the idle or failed state: it stores the operation and the
        /// dependencies and sets the status to Scheduled. When dependencies are loaded too, it also
        /// counts and subscribes to each one that is not downloaded yet.
        /// </summary>
        public void ScheduleDownload(AssetBundleAsyncLoadBundleOp operation, bool inForeground, AssetBundleDownloadReference[] dependencies,
                                     AssetBundleLoader.LocalBundleStorageState storageState, bool force3GDownload,
                                     bool autoRetryIfCrashes = true, bool loadDependencies = true)
        {
            // In any other state a download is already being tracked, so the call is ignored
            // together with its option values.
            if (DownloadingStatus != Status.None && !IsFailed) { return; }

            if(++TimesScheduled == 4)
            {
                Debug.LogWarning(string.Format("You have scheduled the bundle '{0}' more than 3 times already! Consider leaving it in memory to avoid IO performance drop", BundleName));
            }

            // A fresh schedule cancels any pending deferred disposal.
            tbDisposedAll               = null;
            loadingProgress             = 0;
            loadingTries                = 0;
            downloadOp                  = operation;
            Force3GDownload             = force3GDownload;
            StorageState                = storageState;
            DownloadInForeground        = inForeground;
            DownloadingStatus           = Status.Scheduled;
            AutoRetry                   = autoRetryIfCrashes;
            LoadDependencies            = loadDependencies;
            this.dependencies           = dependencies;

            if(!LoadDependencies) { return; }

            timesRegisteredForDownload++;

            for (int i = 0; i < this.dependencies.Length; i++)
            {
                var currDependency = this.dependencies[i];
                currDependency.isBeingReferencedBy++;

                // Dependencies that are already downloaded add no wait; the others are counted and
                // report back through DependencyLoaded.
                if(currDependency.IsDownloaded) { continue; }

                dependenciesTbLoaded++;

                currDependency.OnDownloaded += DependencyLoaded;
            }
        }
        /// <summary>
        /// Handles a dependency's OnDownloaded: it finds the dependency by reference identity,
        /// since the object casts bypass any overloaded ==, then unsubscribes and lowers the wait
        /// count.
        /// </summary>
        private void DependencyLoaded(AssetBundleManifest manifest)
        {
            for (int i = 0; i < dependencies.Length; i++)
            {
                var tempMan = dependencies[i];

                if((object)tempMan.Manifest != (object)manifest) { continue; }

                tempMan.OnDownloaded -= DependencyLoaded;
                dependenciesTbLoaded -= 1;
            }
        }

        /// <summary>
        /// Puts any reference that is not scheduled, downloading or downloaded back to Scheduled,
        /// counts one more try and records the time that CanRetryDownload measures from.
        /// </summary>
        public void RestartDownloadAndRaiseProgressCallbacks(bool forceDownload, bool restartDependencies)
        {
            if(IsScheduled || IsDownloading || IsDownloaded) { return; }

            // The wait count is rebuilt from zero because the loop below drops every dependency
            // subscription first.
            dependenciesTbLoaded        = 0;
            flaggedTbStopped            = false;
            loadingTries                += 1;
            lastMsRetry                 = Time.realtimeSinceStartup;
            DownloadingStatus           = Status.Scheduled;
            Force3GDownload             = forceDownload;

            if(downloadOp != null)
            {
                downloadOp.Reset();
            }

            SetDownloadProgressAndRaiseCallbacks(0, true);

            for (int i = 0; i < dependencies.Length; i++)
            {
                var currDependency = dependencies[i];
                // Every subscription is dropped; without restartDependencies none is added back,
                // so dependenciesTbLoaded stays 0.
                currDependency.OnDownloaded -= DependencyLoaded;

                if(restartDependencies)
                {
                    currDependency.RestartDownloadAndRaiseProgressCallbacks(forceDownload, false);

                    // A dependency that is already downloaded ignores the restart and adds no
                    // wait.
                    if(!currDependency.IsDownloaded)
                    {
                        dependenciesTbLoaded++;
                        currDependency.OnDownloaded += DependencyLoaded;
                    }
                }
            }
        }

        /// <summary>
        /// When resetting, the value is stored as given; otherwise it is averaged with the stored
        /// progress of every dependency, each weighted equally.
        /// </summary>
        public void SetDownloadProgressAndRaiseCallbacks(float progress, bool isBeingReset = false)
        {
            if (isBeingReset)
            {
                loadingProgress = progress;
            }
            else
            {
                var quantDependencies = dependencies.Length;
                float averageProgress = 0, dependenciesProgress = 0;

                for (int i = quantDependencies - 1; i >= 0; i--) { dependenciesProgress += dependencies[i].loadingProgress; }

                // Example: own progress 0.5 with two dependencies at 1.0 and 0.4 gives (0.5 + 1.4)
                // / 3 ≈ 0.633; with no dependencies the result is the own value.
                averageProgress = (progress + dependenciesProgress) / (1f + quantDependencies);
                // Values above 0.99 are reported as exactly 1.
                loadingProgress = averageProgress > 0.99f ? 1f : averageProgress;
            }

            RaiseProgress(Manifest, loadingProgress);
        }

        /// <summary>
        /// The first call moves Scheduled to Downloading, then the operation advances and progress
        /// is raised. It returns what MoveNext reports, and an already downloaded reference returns
        /// true without touching the operation. downloadOp must have been set by ScheduleDownload.
        /// </summary>
        public bool Download()
        {
            if (IsDownloaded) { return true;  }

            if (IsScheduled) { DownloadingStatus = Status.Downloading; }

            bool tbInProgress = downloadOp.MoveNext();

            SetDownloadProgressAndRaiseCallbacks(downloadOp.Progress, false);

            return tbInProgress;
        }

        /// <summary>
        /// Any error text makes the reference Crashed with progress 0; otherwise it takes the
        /// bundle from the operation, resets the tries and becomes Downloaded. Callbacks are left
        /// to RaiseProcessCompletionCallbacks.
        /// </summary>
        public void ProcessDownload()
        {
            if(IsDownloaded) { return; }

            if (!string.IsNullOrEmpty(downloadOp.Error))
            {
                SetDownloadProgressAndRaiseCallbacks(0, true);
                DownloadingStatus = Status.Crashed;
            }
            else
            {
                SetDownloadProgressAndRaiseCallbacks(1, true);
                loadingTries = 0;
                assetBundle = downloadOp.Bundle;
                DownloadingStatus = Status.Downloaded;
            }
        }

        /// <summary>
        /// Raises OnCrashed for a crashed reference and OnDownloaded for any other status.
        /// </summary>
        public void RaiseProcessCompletionCallbacks()
        {
            if (IsCrashed)
            {
                RaiseCrash(Manifest, Error);
            }
            else
            {
                RaiseDownloaded(Manifest);
            }
        }

        /// <summary>
        /// Returns null until the bundle is downloaded.
        /// </summary>
        public AssetBundleRequest GetAssetBundleRequest<T>(string assetName) where T : UnityEngine.Object  { return !IsDownloaded ? null : assetBundle.LoadAssetAsync<T>(assetName); }
        /// <summary>
        /// Each start, passed as false, must be matched by a finish, passed as true, for
        /// IsLoadingAssets to return to false.
        /// </summary>
        public void SetAssetLoadOperation(bool finished = false) { assetsLoading += (finished ? -1 : 1); }
        /// <summary>
        /// Unlike StopDownload, this recurses through the whole dependency tree; it raises nothing,
        /// and OnFailed comes from RaiseFailCallback.
        /// </summary>
        public void MarkAsFailed()
        {
            DownloadingStatus = Status.Failed;

            for (int i = 0; i < dependencies.Length; i++)
            {
                var dependency = dependencies[i];
                dependency.MarkAsFailed();
            }
        }
        public void MarkTbDisposed(bool disposeAll) { tbDisposedAll = disposeAll; }
        public void RaiseFailCallback() { RaiseFail(Manifest); }

        #endregion
        

        #region Callbacks

        private void RaiseStop(AssetBundleManifest manifest)                        { if (OnStopped != null)     { OnStopped(manifest);   }    }
        private void RaiseDownloaded(AssetBundleManifest manifest)                  { if (OnDownloaded != null)  { OnDownloaded(manifest);}    }
        private void RaiseFail(AssetBundleManifest manifest)                        { if (OnFailed != null)      { OnFailed(manifest);    }    }
        private void RaiseCrash(AssetBundleManifest manifest, string error)         { if (OnCrashed != null)     { OnCrashed(manifest, error);  }    }
        private void RaiseProgress(AssetBundleManifest manifest, float perc)        { if (OnProgress != null)    { OnProgress(manifest, perc);  }    }

        /// <summary>
        /// After notifying, every event list is cleared, so subscribers from this lifetime are not
        /// called once the reference is scheduled again.
        /// </summary>
        private void RaiseDispose(AssetBundleManifest manifest)
        {
            if (OnDisposed != null) { OnDisposed(manifest);  }

            OnStopped       = null;
            OnDisposed      = null;
            OnDownloaded    = null;
            OnFailed        = null;
            OnCrashed       = null;
            OnProgress      = null;
        }

        #endregion

        #region Enums
        public enum Status
        {
            None,
            Scheduled,
            Downloading,
            Downloaded,
            Crashed,
            Stopping,
            Stopped,
            Failed
        }  

        /// <summary>
        /// ScheduleDownload, ReferenceDownload and StopDownload set it, and CanRetryDownload reads
        /// it.
        /// </summary>
        public bool AutoRetry { get; private set; }
        #endregion
    }
}
