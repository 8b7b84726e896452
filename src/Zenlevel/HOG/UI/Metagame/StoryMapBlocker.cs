/*
 * Overlay for one chapter on the story map, driven by a ChapterDownloadBlock for that chapter.
 * Setup binds the block's events and the button and toggle listeners. State changes then decide
 * whether the overlay hides, which control shows and whether it is enabled. Dispose removes all
 * bindings and runs on a chapter change, on disable, and once a locked chapter is downloaded.
 */
using Zenlevel.HOG.DownloadManager;
using Zenlevel.HOG.Inventory.Items;
using Zenlevel.Loca;
using UnityEngine;
using UnityEngine.UI;

namespace Zenlevel.HOG.UI.Metagame
{
	public class StoryMapBlocker : MonoBehaviour
	{
		[SerializeField] private GameObject downloadBlock;
		[SerializeField] private Image titleImg;
		[SerializeField] private Text titleTxt;
		[SerializeField] private Text infoText;
		[SerializeField] private Image downloadingProgressImg;
		[SerializeField] private Text downloadingProgressTxt;
		[SerializeField] private Toggle downloadingToggle;
		[SerializeField] private Button firstDownloadButton;
		[SerializeField] private Text firstDownloadButtonText;

		private Chapter chapter;
		private readonly ChapterDownloadBlock download = new ChapterDownloadBlock();

		public void Setup(Chapter chapter)
		{
			// Bindings from a different earlier chapter are released before rebinding.
			if(this.chapter != chapter) Dispose();

			this.chapter = chapter;

			download.Setup(HOGDownloadManager.GetChapterBlock(chapter.Id));
			download.OnStateChanged += DownloadStateChanged;
			download.OnDownloadProgress += DownloadProgressChanged;

			download.Refresh();

			downloadingToggle.onValueChanged.AddListener(OnDownloadToggled);
			firstDownloadButton.onClick.AddListener(OnFirstDownloadClicked);
			firstDownloadButtonText.text = Localization.GetLocaText("metagame.download");
		}

		private void OnFirstDownloadClicked()
		{
			download.Download();
		}

		private void DownloadProgressChanged(float percentage)
		{
			// D3 pads to three digits. For example, 0.075 gives 7 and shows "007%", while 1.0
			// shows "100%".
			downloadingProgressTxt.text = ( (int)(percentage * 100) ).ToString("D3") + "%";
			downloadingProgressImg.fillAmount = percentage;

		}

		private void DownloadStateChanged(ChapterDownloadBlock obj)
		{
			bool isDownloaded = download.DownloadStats == ChapterDownloadBlock.DownloadState.Downloaded;
			
			// The overlay hides only for a chapter that is both unlocked and downloaded.
			bool downloaded =  chapter.IsUnlocked() && isDownloaded;

			gameObject.SetActive(!downloaded);

			titleTxt.text = Localization.GetLocaText(isDownloaded ? "metagame.chapter_locked" : "metagame.download");
			
			if(downloaded) return;

			// A downloaded but locked chapter keeps the overlay with the locked title. It hides
			// the download block and drops the bindings, since no more download updates matter.
			if (isDownloaded)
			{
				downloadBlock.SetActive(false);
				Dispose();
				return;
			}
			
			bool notDownloaded = download.DownloadStats == ChapterDownloadBlock.DownloadState.NotDownloaded;

			// The first-download button shows only in the NotDownloaded state, and the toggle in
			// every other state.
			firstDownloadButton.gameObject.SetActive(notDownloaded);
			downloadingToggle.gameObject.SetActive(!notDownloaded);
			infoText.text = download.GetCurrentInfoLocaText();

			bool available = download.NetworkStats == ChapterDownloadBlock.NetworkState.Available;
			// Both controls stay disabled unless the network state is Available.
			firstDownloadButton.interactable = available;
			downloadingToggle.interactable = available;

			// Assigning isOn raises onValueChanged when the value changes, so this line can call
			// OnDownloadToggled.
			downloadingToggle.isOn = download.DownloadStats == ChapterDownloadBlock.DownloadState.Downloading;
		}

		private void OnDownloadToggled(bool on)
		{
			if(on)
			{
				download.Download();
			}
			else
			{
				download.Pause();
			}
		}

		/// <summary>
		/// Disabling the overlay, including the SetActive(false) in DownloadStateChanged, releases
		/// every binding.
		/// </summary>
		private void OnDisable()
		{
			Dispose();
		}

		private void Dispose()
		{
			downloadingToggle.onValueChanged.RemoveListener(OnDownloadToggled);
			firstDownloadButton.onClick.RemoveListener(OnFirstDownloadClicked);
			download.OnStateChanged -= DownloadStateChanged;
			download.OnDownloadProgress -= DownloadProgressChanged;
			download.Dispose();
		}
	}
}
