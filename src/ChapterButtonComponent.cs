/*
 * Drives one chapter tile in a chapter list: its name, icon, lock overlay and a progress or
 * download bar. Setup binds a ChapterDownloadBlock for the chapter, and each state change the
 * block reports calls Refresh. Refresh picks Play, NotDownloaded or None from the unlock and
 * download status, then sets the lock overlay, the icon tint and whether the tile can be pressed.
 * Progress events update the bar directly between state changes. Once the chapter is found
 * downloaded, the download wiring is removed and the block is disposed.
 */
using Zenlevel.HOG;
using Zenlevel.HOG.DownloadManager;
using Zenlevel.HOG.Inventory.Items;
using Zenlevel.HOG.Model;
using Zenlevel.HOG.Profile;
using Zenlevel.HOG.UI;
using Zenlevel.HOG.UI.Metagame;
using Zenlevel.Loca;
using System;
using UnityEngine;
using UnityEngine.UI;

public class ChapterButtonComponent : AStateBasedElement<StoryMapChapterComponentStateConfigEntry, StorybeatChapterState>
{
    [SerializeField]
    private Button chapterButton;
    [SerializeField]
    private Text chapterName;
    [SerializeField]
    private Image chapterLock;
    [SerializeField]
    private Image chapterImage;
    [SerializeField]
    private Text sliderText;
    [SerializeField]
    private Image sliderPercFill;
    [SerializeField]
    private Button downloadButton;
    [SerializeField]
    private Image downloadButtonIcon;
    [SerializeField]
    private Sprite[] downloadButtonIconPrefabs;
    [SerializeField]
    private Text downloadButtonText;

    private Chapter chapter;
    /// <summary>
    /// Created together with the component and disposed in DisposeDownload once the chapter is
    /// downloaded; later Refresh calls still go through it.
    /// </summary>
    private readonly ChapterDownloadBlock download = new ChapterDownloadBlock();

    public event Action<Chapter> NavigateToChapter;

    /// <summary>
    /// Must run before Refresh, because Refresh reads chapter. The block's first Refresh derives
    /// its state and raises OnStateChanged, so subscribing before download.Refresh() lets that
    /// event paint the tile's first screen state.
    /// </summary>
    public void Setup(Chapter chap)
    {
        chapter = chap;
        chapterName.text = Localization.GetLocaText(Utils.GetLocaId(chapter));
        
        SpriteProviderUtils.LoadSprite(chapterImage, Utils.GetSpriteName(chap, "icon"));

        download.Setup(HOGDownloadManager.GetChapterBlock(chapter.Id));
        download.OnStateChanged += DownloadStateChanged;
        download.OnDownloadProgress += DownloadProgressChanged;
        download.Refresh();

        downloadButton.onClick.AddListener(OnDownloadButtonClicked);
    }


    /// <summary>
    /// SetState applies the config entry for the state. Play and NotDownloaded then also fill in
    /// the bar and the button, while None only changes the base state.
    /// </summary>
    protected virtual void SetScreenState(StorybeatChapterState state)
    {
        SetState(state);

        switch (state)
        {
            case StorybeatChapterState.Play:
                sliderText.text = Localization.GetLocaText("metagame.chapter_progress");
                // The fill is the share of story beats not yet reached: an item value of 3 with 10
                // beats gives 1 - 0.3 = 0.7.
                sliderPercFill.fillAmount = 1 - (ModelManager.Instance.Player.GetItemValue(chapter.Id) / (float)chapter.StoryBeatCount);
                break;

            case StorybeatChapterState.NotDownloaded:
                sliderText.text = download.GetCurrentInfoLocaText();
                downloadButton.interactable = download.NetworkStats == ChapterDownloadBlock.NetworkState.Available;
                downloadButtonText.text = download.GetCurrentButtonLocaText();
                // Downloaded, Paused and Failed keep the default of 3, Downloading uses 2, and
                // NotDownloaded and None use 1.
                var index = 3;
                switch(download.DownloadStats) {
                    case ChapterDownloadBlock.DownloadState.Downloading:
                        index = 2;
                        break;
                    case ChapterDownloadBlock.DownloadState.NotDownloaded:
                    case ChapterDownloadBlock.DownloadState.None:
                        index = 1;
                        break;
                }
                downloadButtonIcon.sprite = downloadButtonIconPrefabs[index];
                break;
        }
    }

    /// <summary>
    /// The one button toggles: it pauses a running download and otherwise starts or resumes one.
    /// </summary>
    private void OnDownloadButtonClicked()
    {
        if (download.DownloadStats == ChapterDownloadBlock.DownloadState.Downloading)
        {
            download.Pause();
        }
        else
        {
            download.Download();
        }
    }

    public void Refresh()
    {
        download.Refresh();

        var downloaded = download.DownloadStats == ChapterDownloadBlock.DownloadState.Downloaded;
        var unlocked = chapter.IsUnlocked();
        var unlockedAndDownloaded = unlocked && downloaded;

        // Unlocked and downloaded means playable. Anything not yet downloaded shows the download
        // bar even while locked, and a downloaded but locked chapter falls through to None.
        if (unlockedAndDownloaded)
        {
            SetScreenState(StorybeatChapterState.Play);
        }
        else if (!downloaded)
        {
            SetScreenState(StorybeatChapterState.NotDownloaded);
        }
        else if (downloaded)
        {
            SetScreenState(StorybeatChapterState.None);
        }

        chapterLock.gameObject.SetActive(!unlocked);
        chapterImage.color = unlocked ? Color.white : Color.gray;
        chapterButton.interactable = unlockedAndDownloaded;

        // Dispose resets the block's state to None, so a later Refresh derives it again from the
        // underlying download block.
        if (downloaded)
        {
            DisposeDownload();
        }
    }

    private void DownloadProgressChanged(float percentage)
    {
        // The percentage runs from 0 to 1: 0.457 gives 45, which D3 pads to "045%", and a fill of
        // 1 - 0.457 = 0.543.
        sliderText.text = ((int)(percentage * 100f)).ToString("D3") + "%";
        sliderPercFill.fillAmount = 1-percentage;
    }

    private void DownloadStateChanged(ChapterDownloadBlock obj)
    {
        Refresh();
    }

    public void OpenChapter()
    {
        // Does nothing when no one has subscribed to NavigateToChapter.
        if (NavigateToChapter != null) NavigateToChapter(chapter);
    }

    private void DisposeDownload()
    {
        downloadButton.onClick.RemoveListener(OnDownloadButtonClicked);
        download.OnStateChanged -= DownloadStateChanged;
        download.OnDownloadProgress -= DownloadProgressChanged;

        download.Dispose();
    }
}
