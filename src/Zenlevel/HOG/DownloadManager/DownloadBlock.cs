/*
 * Tracks download state for a group of asset bundle manifests and turns per-bundle progress into
 * block-level totals and events. The constructor marks each bundle as either remote or already
 * stored locally. StartDownload requests only the unfinished bundles from AssetBundleManager and
 * feeds its progress, failure and all-done callbacks back into the progresses array. UpdateValues
 * recomputes sizes and fractions after every change, and raises progress and completion events
 * only while a download is running. StopDownload and ResumeDownload pause or continue the
 * unfinished bundles, and the progresses array is the shared state every method reads.
 */
using System;
using System.Collections.Generic;

using Zenlevel.AssetBundle;

namespace Zenlevel.HOG.DownloadManager
{
    public class DownloadBlock
    {
        public event Action<DownloadBlock, float, float> OnProgress;
        public event Action<DownloadBlock> OnCompleted;
        public event Action<DownloadBlock> OnStopped;
        public event Action<DownloadBlock> OnResumed;
        public event Action<DownloadBlock> OnFailed;

        public readonly List<AssetBundleManifest> Bundles;

        public bool IsDownloadedOrCached
        {
            get { return IsCached || IsDownloaded; }
        }

        public bool IsCached { get; private set; }
        public bool HasDownloadedSomeBundles { get; private set; }
        public bool IsDownloading { get; private set; }
        public bool IsDownloaded { get; private set; }
        public long TotalSizeInBytes { get; private set; }

        public long DownloadedSizeInBytes { get; private set; }

        public float TbDownloadedProgress { get; private set; }
        public float RealProgress { get; private set; }

        /// <summary>
        /// Completion fraction per bundle, indexed like Bundles; locally stored bundles start at 1,
        /// so stop, resume and the download list skip them.
        /// </summary>
        private readonly float[] progresses;
        /// <summary>
        /// 1 for bundles that were remote at construction and 0 for local ones; multiplying by it
        /// removes local bundles from the progress sums.
        /// </summary>
        private readonly int[] progressesMask;
        private readonly int bundleCount;

        /// <summary>
        /// Number of bundles stored locally at construction; HasDownloadedSomeBundles compares
        /// bundlesDone against it.
        /// </summary>
        private readonly int bundlesCached;
        private int bundlesDone;

        public DownloadBlock(List<AssetBundleManifest> bundles)
        {
            Bundles = bundles;
            bundleCount = bundles.Count;

            progresses = new float[bundleCount];
            progressesMask = new int[bundleCount];

            for (int bundleIndex = 0; bundleIndex < bundleCount; bundleIndex++) {
                var manifest = bundles[bundleIndex];
                var state = AssetBundleLoader.GetBundleStorageState(manifest);

                if (state == AssetBundleLoader.LocalBundleStorageState.Remote) {
                    progresses[bundleIndex] = 0;
                    progressesMask[bundleIndex] = 1;

                    TotalSizeInBytes += manifest.SizeInBytes;

                } else {
                    progressesMask[bundleIndex] = 0;
                    progresses[bundleIndex] = 1;
                    bundlesCached ++;
                }
            }

            // Local bundles count as done from the start, so a block whose bundles are all local
            // is cached, and so is an empty block (0 == 0).
            bundlesDone += bundlesCached;
            IsCached = bundlesDone == bundleCount;

            UpdateValues();
        }

        public List<string> GetBundlesTbDownloaded()
        {
            var downloadList = new List<string>();

            for (int i = 0; i < bundleCount; i++) {
                // Any bundle at 0.99 or above is left out of the list, which also leaves out every
                // local bundle at 1.
                if (progresses[i] >= 0.99f) {
                    continue;
                }
                downloadList.Add(Bundles[i].FullName);
            }

            return downloadList;
        }

        public bool WasAnyStopped()
        {
            for (int i = 0; i < bundleCount; i++) {
                if (progresses[i] >= 1) {
                    continue;
                }
                if (AssetBundleLoader.IsBundleStopped(Bundles[i].Name)) {
                    return true;
                }
            }

            return false;
        }

        public void UpdateValues()
        {
            // True only once the all-done callback has raised bundlesDone above the locally stored
            // count.
            HasDownloadedSomeBundles = bundlesDone > bundlesCached;

            if (bundlesDone == bundleCount) {
                DownloadedSizeInBytes = TotalSizeInBytes;
                RealProgress = 1;
                TbDownloadedProgress = 1;

            } else {
                // Example: four bundles, two local, and the remote ones at 0.5 and 1.0 give
                // progress 1.5 and count 2, so RealProgress is 1.5/4 = 0.375 and
                // TbDownloadedProgress is 1.5/2 = 0.75. Count is at least 1 here, because this
                // branch runs only when some bundle was remote.
                float progress = 0;
                int count = 0;
                long downloadedTotalBytes = 0;

                for (int i = 0; i < bundleCount; i++) {
                    var p = progresses[i] * progressesMask[i];
                    downloadedTotalBytes +=  (long)(p * Bundles[i].SizeInBytes);
                    count += progressesMask[i];
                    progress += p;
                }

                DownloadedSizeInBytes = downloadedTotalBytes;
                RealProgress = progress / bundleCount;
                TbDownloadedProgress = progress / count;
            }

            // The values above are always refreshed, but state changes and events happen only
            // during an active download that has not completed; StopDownload relies on this by
            // clearing IsDownloading first.
            if (IsDownloaded || false == IsDownloading) {
                return;
            }

            // bundlesDone reaches bundleCount only from the constructor or from the all-done
            // callback.
            if (bundlesDone == bundleCount) {
                IsDownloaded = true;
                IsDownloading = false;
            } else {
                IsDownloaded = false;
            }

            if (OnProgress != null) {
                OnProgress(this, RealProgress, TbDownloadedProgress);
            }

            if (IsDownloaded && OnCompleted != null) {
                OnCompleted(this);
            }
        }

        public void StopDownload()
        {
            if (!IsDownloading) {
                return;
            }

            // Cleared before UpdateValues so that the recompute raises no progress event.
            IsDownloading = false;

            for (int i = 0; i < bundleCount; i++) {
                if (progresses[i] >= 1) {
                    continue;
                }

                // Partial progress is discarded, so a stopped bundle reports 0 until new progress
                // arrives.
                progresses[i] = 0;
                AssetBundleManager.StopBundle(Bundles[i].Name, false);
            }

            UpdateValues();

            if (OnStopped != null) {
                OnStopped(this);
            }
        }

        public void ResumeDownload()
        {
            // Set without checking the prior state, so UpdateValues below raises a progress event.
            IsDownloading = true;

            for (int i = 0; i < bundleCount; i++) {
                if (progresses[i] >= 1) {
                    continue;
                }
                AssetBundleManager.ResumeBundle(Bundles[i].Name, false, false);
            }

            UpdateValues();

            if (OnResumed != null) {
                OnResumed(this);
            }
        }

        public void StartDownload(bool inForeground, bool force3GDownload = false)
        {
            // Returns silently when a download is running or complete; a cached block passes this
            // check and finishes through the empty-list path below.
            if (IsDownloading || IsDownloaded) {
                return;
            }

            IsDownloaded = false;
            IsDownloading = true;

            var downloadList = GetBundlesTbDownloaded();

            // Nothing is left to fetch: with IsDownloading now true, UpdateValues marks the block
            // downloaded and raises completion if every bundle is done.
            if (downloadList.Count == 0) {
                UpdateValues();
                return;
            }

            var callbacks = AssetBundleManager.DownloadBundles(downloadList, inForeground, force3GDownload, true, false);

            Action<AssetBundleManifest, float> singleProgressCall = delegate (AssetBundleManifest m, float f) {
                    // Maps the reported manifest back to its slot, since Bundles and progresses
                    // share the same order.
                    progresses[Bundles.IndexOf(m)] = f;
                    UpdateValues();
                };
            callbacks.OnProgress += singleProgressCall;

            // On any failure the block leaves the downloading state, so UpdateValues only
            // recomputes values, and then OnFailed is raised.
            Action failedAnyCall = delegate {
                    IsDownloaded = false;
                    IsDownloading = false;
                    UpdateValues();
                    if (OnFailed != null) {
                        OnFailed(this);
                    }
                };
            callbacks.OnFailedAny += failedAnyCall;

            // Declared as null first so that the anonymous method can refer to itself when it
            // unsubscribes.
            Action downloadAllCall = null;
            downloadAllCall = delegate {
                    callbacks.OnProgress -= singleProgressCall;
                    callbacks.OnDownloadedAll -= downloadAllCall;
                    callbacks.OnFailedAny -= failedAnyCall;
                    // Marks every bundle done so that UpdateValues sets IsDownloaded and raises
                    // OnCompleted.
                    bundlesDone = bundleCount;
                    UpdateValues();
            };
            callbacks.OnDownloadedAll += downloadAllCall;

            // Raises an initial progress event now that IsDownloading is true.
            UpdateValues();
        }
    }
}
