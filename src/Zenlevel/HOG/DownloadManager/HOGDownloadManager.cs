/*
 * Keeps a static registry of DownloadBlock instances keyed by name and builds chapter blocks from
 * item and config data. SetupChapterDownloadAutomation registers a block for each configured
 * chapter, named by the chapter prefix plus its id, and then listens for chapter unlocks. Each
 * unlock starts a background download of the chapter after the latest unlocked one, when the
 * network status allows it. A chapter's bundle names come from its config bundle and from each
 * story beat's location bundle, plus their direct dependencies. RegisterBlock turns those names
 * into manifests before creating the block.
 */
using System;
using System.Collections.Generic;

using Zenlevel.AssetBundle;
using Zenlevel.HOG.Inventory.Items;
using Zenlevel.HOG.Config;
using Zenlevel.HOG.Network;
using Zenlevel.HOG.Model;

using UnityEngine;

namespace Zenlevel.HOG.DownloadManager
{
    public class HOGDownloadManager
    {
        public const string BLOCK_NAME_PATCH = "patch";
        public const string BLOCK_NAME_BUILT_IN = "builtin";
        public const string BLOCK_CHAPTER_PREFIX = "chapter_";

        private const string BLOCK_SUFFIX_CHAPTER_CONFIG = "_config";
        private const string BLOCK_SUFFIX_CHAPTER_FMOD = "_fmod";

        /// <summary>
        /// Result of GetBlockNetowkStatus; Cached is returned only while offline.
        /// </summary>
        public enum BlockNetworkStatus
        {
            OK,
            Cached,
            NetworkUnavailable,
            MobileDataNotAllowed
        }

        /// <summary>
        /// Shared by all callers; registering a name again replaces the earlier block.
        /// </summary>
        private static Dictionary<string, DownloadBlock> blocks = new Dictionary<string, DownloadBlock>();

        private static ItemDatabase itemDB;
        private static bool initialized;

        /// <summary>
        /// Resolved from ModelManager on first use and reused after that.
        /// </summary>
        private static ItemDatabase ItemDB
        {
            get
            {
                if (null != itemDB) {
                    return itemDB;
                }

                itemDB = ASingleton<ModelManager>.Instance.ItemDatabase;

                return itemDB;
            }
        }

        public static BlockNetworkStatus GetBlockNetowkStatus(DownloadBlock block)
        {
            // Offline, a block that is already downloaded or stored locally reports Cached, and
            // any other block reports NetworkUnavailable.
            if (!NetworkAvailabilityWatcher.Instance.IsNetworkAvailable) {
                return block.IsDownloadedOrCached ? BlockNetworkStatus.Cached : BlockNetworkStatus.NetworkUnavailable;
            }

            return AssetBundleLoader.IsAllowedToDownloadUnderAvailableNetwork ? BlockNetworkStatus.OK : BlockNetworkStatus.MobileDataNotAllowed;
        }

        public static void SetupChapterDownloadAutomation()
        {
            var config = ConfigManager.Instance.NarrativeConfig.ChaptersConfig;
            for (var i = 0; i < config.Chapters.Count; i++) {
                RegisterChapterBlock(config.Chapters.Items[i].ChapterId);
            }
            // From here on, each chapter unlock runs StartNextChapterBackgroundDownload with its
            // default argument.
            Messaging.Signals.Get<OnChapterUnlocked>().AddListener(NextChapterCallback);
            initialized = true;
        }

        /// <summary>
        /// The unlock argument is ignored; the next chapter is found from the latest unlocked
        /// chapter.
        /// </summary>
        private static void NextChapterCallback(Unlock unlock)
        {
            StartNextChapterBackgroundDownload();
        }

        public static DownloadBlock RegisterBlock(string blockName, List<string> bundles)
        {
            var manifests = new List<AssetBundleManifest>();

            for (int i = 0; i < bundles.Count; i++) {
                var manifest = AssetBundleLoader.GetAssetBundleManifest(bundles[i]);
                // Unknown names and duplicates are skipped, so a manifest appears once even when
                // it is listed both directly and as a dependency.
                if (manifest == null || manifests.Contains(manifest)) {
                    continue;
                }
                manifests.Add(manifest);

                if (manifest.Dependencies == null) {
                    continue;
                }

                // Only direct dependencies are added; dependencies of dependencies are not
                // followed here.
                for (int j = 0; j < manifest.Dependencies.Length; j++) {
                    var dependencyManifest = AssetBundleLoader.GetAssetBundleManifest(manifest.Dependencies[j]);
                    if (dependencyManifest == null || manifests.Contains(dependencyManifest)) {
                        continue;
                    }
                    manifests.Add(dependencyManifest);
                }
            }

            var block = new DownloadBlock(manifests);
            blocks[blockName] = block;

            return block;
        }

        public static DownloadBlock GetBlock(string uid)
        {
            DownloadBlock block;
            // A missing name leaves block null, and null is returned.
            blocks.TryGetValue(uid, out block);

            return block;
        }

        public static DownloadBlock GetChapterBlock(int chapterId)
        {
            return GetBlock(BLOCK_CHAPTER_PREFIX + chapterId);
        }

        private static void StartNextChapterBackgroundDownload(int currentChapterId = -1)
        {
            // A negative id means the latest unlocked chapter is looked up; if no chapter is
            // unlocked, the method returns without downloading.
            if (currentChapterId < 0) {
                StoryBeat currentUnluckedBeat;
                currentChapterId = ChaptersConfig.GetLatestUnlockedChapterId(out currentUnluckedBeat);
                if (currentChapterId < 0) {
                    return;
                }
            }

            var nextChapter = ConfigManager.Instance.NarrativeConfig.ChaptersConfig.Chapters.Next(currentChapterId);
            if (nextChapter == null) {
                return;
            }

            // Null when the chapter had no bundle names and was therefore never registered.
            var chapterBlock = GetChapterBlock(nextChapter.Id);
            if (chapterBlock == null) {
                return;
            }
            var netStatus = GetBlockNetowkStatus(chapterBlock);
            // Skips blocks that are already stored or running, networks that forbid mobile data,
            // and offline cases where the block is local; an offline block that is not local still
            // reaches StartDownload.
            if (chapterBlock.IsCached || chapterBlock.IsDownloading || netStatus == BlockNetworkStatus.MobileDataNotAllowed || netStatus == BlockNetworkStatus.Cached) {
                return;
            }

            // Passing false requests a background download.
            chapterBlock.StartDownload(false);
        }

        public static DownloadBlock RegisterChapterBlock(int chapterId)
        {
            var bundles = GetChapterBundleNames(chapterId);

            // A chapter with no bundle names gets no block, and null is returned.
            return bundles.Count == 0 ? null : RegisterBlock(BLOCK_CHAPTER_PREFIX + chapterId, bundles);
        }

        public static List<string> GetChapterBundleNames(int chapterId)
        {
            var list = new List<string>();

            Chapter chapter;
            // An unknown chapter id yields an empty list, so RegisterChapterBlock registers
            // nothing.
            if (false == ItemDB.TryGetItemById(chapterId, out chapter)) {
                return list;
            }

            // The chapter's config bundle is named by the chapter item name plus the config
            // suffix.
            AddBundleAndDependenciesToList(chapter.ItemName + BLOCK_SUFFIX_CHAPTER_CONFIG, ref list);

            var names = GetChapterLocations(chapter);
            for (var i = 0; i < names.Count; i++) {
                AddBundleAndDependenciesToList(names[i], ref list);
            }

            return list;
        }

        private static List<string> GetChapterLocations(Chapter chapter)
        {
            var locationNames = new List<string>();

            for (var beatIndex = 0; beatIndex < chapter.StoryBeatCount; beatIndex++) {
                StoryBeat beat;
                if (false == chapter.TryGetStoryBeatConfigByIndex(beatIndex, out beat)) {
                    continue;
                }

                // Adds null when a beat's location is missing; AddBundleAndDependenciesToList
                // ignores null and empty names.
                locationNames.Add(GetLocationAssetBundlesName(beat));
            }

            return locationNames;
        }

        private static string GetLocationAssetBundlesName(StoryBeat beat)
        {
            Location location;
            if (false == ItemDB.TryGetItemById(beat.LocationId, out location)) {
                return null;
            }

            return location.GetBundleName();
        }

        private static void AddBundleAndDependenciesToList(string bundleName, ref List<string> bundles, bool checkDep = true)
        {
            // Null, empty and duplicate names are ignored, which keeps the list free of repeats.
            if (string.IsNullOrEmpty(bundleName) || bundles.Contains(bundleName)) {
                return;
            }

            bundles.Add(bundleName);

            if (false == checkDep) {
                return;
            }

            var manifest = AssetBundleLoader.GetAssetBundleManifest(bundleName);
            if (manifest == null) {
                return;
            }

            // Recurses with checkDep false, so only one level of dependencies is added for each
            // top-level bundle.
            for (var i = 0; i < manifest.Dependencies.Length; i++) {
                AddBundleAndDependenciesToList(manifest.Dependencies[i], ref bundles, false);
            }
        }
    }
}
