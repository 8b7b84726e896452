/*
 * Merges the events of several bundle downloads into one object: each Add subscribes handlers to
 * one operation, forwards its per-bundle events and counts how many bundles stopped, were
 * disposed, downloaded, failed or crashed. The group-wide events fire when a count reaches
 * bundleAmount, the group size passed to Add, so every Add call for one group needs the same
 * total. Progress is averaged over that total from the latest value seen for each manifest.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Zenlevel.AssetBundle
{
    public class DownloadGroupCallbacks : IAssetBundleGroupDownloadCallback, IAssetBundleDownloadCallback
    {
        public event Action<AssetBundleManifest>        OnStopped;
        public event Action<AssetBundleManifest>        OnDisposed;
        public event Action<AssetBundleManifest>        OnDownloaded;
        public event Action<AssetBundleManifest>        OnFailed;
        public event Action<AssetBundleManifest, string>OnCrashed;
        public event Action<AssetBundleManifest, float> OnProgress;

        public event Action         OnStoppedAll;
        public event Action         OnStoppedAny;
        public event Action         OnDisposedAll;
        public event Action         OnDownloadedAll;
        public event Action         OnFailedAll;
        public event Action         OnFailedAny;
        public event Action         OnCrashedAll;
        public event Action<float>  OnProgressAll;

        /// <summary>
        /// Holds the latest progress per manifest; bundles that have not reported yet are absent
        /// and count as 0 in the average.
        /// </summary>
        private readonly Dictionary< AssetBundleManifest, float> progresses = new Dictionary<AssetBundleManifest, float>();

        private int totalStopped;
        private int totalDisposed;
        private int totalDownloaded;
        private int totalFailed;
        private int totalCrashed;

        public DownloadGroupCallbacks() { }

        /// <summary>
        /// Each handler removes itself after its first call, so one operation adds at most one to
        /// each counter.
        /// </summary>
        public void Add(IAssetBundleDownloadCallback operation, int bundleAmount)
        {
            Action<AssetBundleManifest> stopCall = null;

            stopCall = (m) =>
            {
                totalStopped++;
                operation.OnStopped -= stopCall;

                if (OnStopped != null) { OnStopped(m); }
                // OnStoppedAll needs every bundle stopped. OnStoppedAny and OnFailedAny instead
                // wait until the end events received add up to bundleAmount, then fire if at least
                // one bundle stopped or failed.
                if (OnStoppedAll != null && totalStopped == bundleAmount) { OnStoppedAll(); }
                if (OnStoppedAny != null && summedTotals == bundleAmount && totalStopped > 0) { OnStoppedAny(); }
                if (OnFailedAny != null && summedTotals == bundleAmount && totalFailed > 0) { OnFailedAny(); }
            };

            operation.OnStopped += stopCall;

            Action<AssetBundleManifest> dispCall = null;

            // Disposals count toward OnDisposedAll and summedTotals only; this handler does not
            // check the Any events.
            dispCall = (m) =>
            {
                totalDisposed++;
                operation.OnDisposed -= dispCall;

                if (OnDisposed != null) { OnDisposed(m); }
                if (OnDisposedAll != null && totalDisposed == bundleAmount) { OnDisposedAll(); }
            };

            operation.OnDisposed += dispCall;

            Action<AssetBundleManifest> failedCall = null;

            failedCall = (m) =>
            {
                totalFailed++;
                operation.OnFailed -= failedCall;

                if (OnFailed != null) { OnFailed(m); }
                if (OnFailedAll != null && totalFailed == bundleAmount) { OnFailedAll(); }
                if (OnStoppedAny != null && summedTotals == bundleAmount && totalStopped > 0) { OnStoppedAny(); }
                if (OnFailedAny != null && summedTotals == bundleAmount && totalFailed > 0) { OnFailedAny(); }

            };

            operation.OnFailed += failedCall;

            Action<AssetBundleManifest, string> crashCall = null;

            crashCall = (m, s) =>
            {
                totalCrashed++;
                operation.OnCrashed -= crashCall;

                if (OnCrashed != null) { OnCrashed(m, s); }
                if (OnCrashedAll != null && totalCrashed == bundleAmount) { OnCrashedAll(); }
                if (OnStoppedAny != null && summedTotals == bundleAmount && totalStopped > 0) { OnStoppedAny(); }
                if (OnFailedAny != null && summedTotals == bundleAmount && totalFailed > 0) { OnFailedAny(); }
            };

            operation.OnCrashed += crashCall;

            Action<AssetBundleManifest, float> progrCall = null;


            progrCall = (m, p) =>
            {
                progresses[m] = p;

                float sum = 0;
                foreach (var v in progresses) { sum += v.Value; }

                // Example: four bundles with reports of 0.5 and 1.0 give 1.5 / 4 = 0.375; an
                // average above 0.99 is reported as 1.
                sum /= bundleAmount;
                sum = sum > 0.99f ? 1 : sum;

                // OnProgress receives the single bundle's raw value, while OnProgressAll receives
                // the group average.
                if (OnProgress != null) { OnProgress(m, p); }
                if (OnProgressAll != null) { OnProgressAll(sum); }
            };

            operation.OnProgress += progrCall;

            Action<AssetBundleManifest> downlCall = null;

            downlCall = (m) =>
            {
                totalDownloaded++;

                operation.OnDownloaded   -= downlCall;
                // A downloaded bundle stops reporting progress, but its last value stays in the
                // dictionary.
                operation.OnProgress     -= progrCall;

                if (OnDownloaded != null) { OnDownloaded(m); }
                if (OnDownloadedAll != null && totalDownloaded == bundleAmount) { OnDownloadedAll(); }
                if (OnStoppedAny != null && summedTotals == bundleAmount && totalStopped > 0) { OnStoppedAny(); }
                if (OnFailedAny != null && summedTotals == bundleAmount && totalFailed > 0) { OnFailedAny(); }
            };

            operation.OnDownloaded += downlCall;
        }

        /// <summary>
        /// Counts every end event received so far; the Any events compare it with bundleAmount.
        /// </summary>
        private int summedTotals { get { return totalCrashed + totalDisposed + totalDownloaded + totalFailed + totalStopped; } }
    }
}
