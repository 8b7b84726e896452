/*
 * Wraps a chapter's DownloadBlock for the UI. It keeps a DownloadState and a NetworkState and
 * turns them into localized info and button texts. Setup subscribes to the block's progress,
 * completion, failure, stop and resume events and to network availability changes. Each of these
 * events sets the download state, calls Refresh and raises OnStateChanged, while progress is
 * forwarded through OnDownloadProgress. Refresh derives the download state from the block only
 * while it is None, which is the value a new or disposed instance holds. Dispose puts both states
 * back to None and unsubscribes.
 */
using System;
using System.Collections.Generic;
using Zenlevel.HOG.DownloadManager;
using Zenlevel.HOG.Network;
using Zenlevel.Loca;
using UnityEngine;

namespace Zenlevel.HOG.UI.Metagame
{
    public class ChapterDownloadBlock
    {
        public event Action<ChapterDownloadBlock> OnStateChanged;

        public enum DownloadState
        {
            None,
            NotDownloaded,
            Downloaded,
            Downloading,
            Paused,
            Failed
        }

        public enum NetworkState
        {
            None,
            NotAvailable,
            Available,
            MobileDataNotAllowed,
        }

        /// <summary>
        /// None means not yet derived: Refresh reads the block only in that state, and every other
        /// value is set by events, by Download or by Dispose.
        /// </summary>
        public DownloadState DownloadStats { get; private set; }
        public NetworkState NetworkStats { get; private set; }
        public event Action<float> OnDownloadProgress;
        
        public const string LOCAID_BUTTON_DOWNLOAD = "metagame.download";
        public const string LOCAID_LOCKED = "metagame.chapter_locked";

        private DownloadBlock download;

        public void Setup(DownloadBlock downloadBlock)
        {
            // With a null block nothing is subscribed, and Refresh only reports 0 progress.
            if (downloadBlock == null) return;

            download = downloadBlock;
            download.OnProgress += OnProgress;
            download.OnCompleted += OnCompleted;
            download.OnFailed += OnFailed;
            download.OnStopped += OnStopped;
            download.OnResumed += OnResumed;
            download.UpdateValues();

            NetworkAvailabilityWatcher.Instance.OnNetworkAvailabilityChanged += OnNetworkChanged;
        }

        #region Public UI Functions

        public string GetCurrentNetworkLocaText()
        {
            switch (NetworkStats)
            {
                case NetworkState.NotAvailable:
                    return Localization.GetLocaText("metagame.network_unavailable");
                case NetworkState.MobileDataNotAllowed:
                    return Localization.GetLocaText("metagame.network_notallowed");
                default:
                    return Localization.GetLocaText("metagame.download_notallowed");
            }
        }

        /// <summary>
        /// Network problems take precedence over the download state. A Downloaded state matches no
        /// case and returns null.
        /// </summary>
        public string GetCurrentInfoLocaText()
        {
            if (NetworkStats != NetworkState.Available)
            {
                return GetCurrentNetworkLocaText();
            }

            switch (DownloadStats)
            {
                case DownloadState.None:
                case DownloadState.NotDownloaded:
                    // Sizes are given in MiB with one decimal: 52,428,800 bytes / 1024 / 1024 =
                    // 50, shown as "50.0".
                    return Localization.GetLocaText("metagame.chapter_download", new KeyValuePair<string, string>[]
                    {
                        new KeyValuePair<string, string>("%current%", (download.DownloadedSizeInBytes / 1024f / 1024f).ToString("F1")),
                        new KeyValuePair<string, string>("%total%", (download.TotalSizeInBytes / 1024f / 1024f).ToString("F1"))
                    });
                case DownloadState.Downloading:
                    return Localization.GetLocaText("metagame.downloading");
                case DownloadState.Paused:
                    return Localization.GetLocaText("metagame.download_paused");
                case DownloadState.Failed:
                    return Localization.GetLocaText("metagame.download_failed");
            }

            return null;
        }

        public string GetCurrentButtonLocaText()
        {
            if (NetworkStats != NetworkState.Available)
            {
                return Localization.GetLocaText("metagame.download_unavailable");
            }

            switch (DownloadStats)
            {
                case DownloadState.None:
                case DownloadState.NotDownloaded:
                    return Localization.GetLocaText(LOCAID_BUTTON_DOWNLOAD);
                case DownloadState.Downloading:
                    return Localization.GetLocaText("metagame.download_pause");
                case DownloadState.Paused:
                    return Localization.GetLocaText("metagame.download_restart");
                case DownloadState.Failed:
                    return Localization.GetLocaText("metagame.download_retry");
            }

            return null;
        }

        #endregion Public UI Functions

        #region Private

        /// <summary>
        /// The reachability argument is not read; the status is asked from HOGDownloadManager for
        /// this block. Statuses not listed here leave NetworkStats unchanged.
        /// </summary>
        private void OnNetworkChanged(NetworkReachability obj)
        {
            switch (HOGDownloadManager.GetBlockNetowkStatus(download))
            {
                case HOGDownloadManager.BlockNetworkStatus.NetworkUnavailable:
                    NetworkStats = NetworkState.NotAvailable;
                    break;
                case HOGDownloadManager.BlockNetworkStatus.MobileDataNotAllowed:
                    NetworkStats = NetworkState.MobileDataNotAllowed;
                    break;
                case HOGDownloadManager.BlockNetworkStatus.OK:
                case HOGDownloadManager.BlockNetworkStatus.Cached:
                    NetworkStats = NetworkState.Available;
                    break;
            }
            
            Refresh();

            if (OnStateChanged != null) OnStateChanged(this);
        }

        /// <summary>
        /// After the first derivation this only calls UpdateValues, because the state is no longer
        /// None.
        /// </summary>
        public void Refresh()
        {
            if (download == null)
            {
                OnProgress(null, 0f, 0f);
                return;
            }

            download.UpdateValues();

            if (DownloadStats != DownloadState.None) return;

            // Downloaded or cached wins over downloading, and anything else counts as not
            // downloaded.
            DownloadStats = download.IsDownloadedOrCached ? DownloadState.Downloaded : (download.IsDownloading ? DownloadState.Downloading : DownloadState.NotDownloaded);  

            // The state is assigned before this call, so the Refresh that OnNetworkChanged makes
            // stops at the early return above.
            OnNetworkChanged(NetworkAvailabilityWatcher.Instance.GetNetworkReachability(false));

            if (OnStateChanged != null) OnStateChanged(this);
        }

        /// <summary>
        /// OnResumed, OnStopped, OnFailed and OnCompleted all follow one pattern: set the state,
        /// update the block values, then notify listeners.
        /// </summary>
        private void OnResumed(DownloadBlock obj)
        {
            DownloadStats = DownloadState.Downloading;
            Refresh();

            if (OnStateChanged != null) OnStateChanged(this);
        }

        private void OnStopped(DownloadBlock obj)
        {
            DownloadStats = DownloadState.Paused;
            Refresh();

            if (OnStateChanged != null) OnStateChanged(this);
        }

        private void OnFailed(DownloadBlock obj)
        {
            DownloadStats = DownloadState.Failed;
            Refresh();

            if (OnStateChanged != null) OnStateChanged(this);
        }

        /// <summary>
        /// The Paused state is not set here; it arrives through the OnStopped callback.
        /// </summary>
        public void Pause()
        {
            if (!download.IsDownloading) return;

            download.StopDownload();
        }

        public void Download()
        {
            // Network status is checked again before every attempt, and nothing happens unless it
            // is Available and no download is already running.
            OnNetworkChanged(NetworkAvailabilityWatcher.Instance.GetNetworkReachability(true));

            if (NetworkStats != NetworkState.Available) return;
            if (download.IsDownloading) return;


            // A resume leaves the state to the OnResumed callback, while a fresh start marks
            // Downloading at once.
            if (download.WasAnyStopped())
            {
                download.ResumeDownload();
            }
            else
            {
                download.StartDownload(true);
                DownloadStats = DownloadState.Downloading;
            }

            Refresh();
            if (OnStateChanged != null) OnStateChanged(this);
        }

        private void OnCompleted(DownloadBlock obj)
        {
            DownloadStats = DownloadState.Downloaded;
            Refresh();

            if (OnStateChanged != null) OnStateChanged(this);
        }

        /// <summary>
        /// Only the visual percentage is passed on; the real percentage is not used.
        /// </summary>
        private void OnProgress(DownloadBlock arg1, float realPerc, float visualPerc)
        {
            if (OnDownloadProgress != null) OnDownloadProgress(visualPerc);
        }

        /// <summary>
        /// download is not cleared, so a Refresh after Dispose derives the state again from the
        /// same block without any event subscriptions.
        /// </summary>
        public void Dispose()
        {
            DownloadStats = DownloadState.None;
            NetworkStats = NetworkState.None;

            if (download == null) return;

            download.OnProgress -= OnProgress;
            download.OnCompleted -= OnCompleted;
            download.OnFailed -= OnFailed;
            download.OnStopped -= OnStopped;
            download.OnResumed -= OnResumed;

            NetworkAvailabilityWatcher.Instance.OnNetworkAvailabilityChanged -= OnNetworkChanged;
        }

        #endregion Private
    }
}
