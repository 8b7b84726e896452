/*
 * Collects Unity log messages into an on-screen console in debug builds and can send them by
 * email. Each received message becomes an instantiated entry in the binder's container. Errors,
 * assertions and exceptions open the console, but plain logs and warnings do not. Beyond
 * maxEntries the oldest entry is destroyed and only its stack text is archived, and the email body
 * lists archived text before the live entries.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Zenlevel.HOG.CheatMenu
{
	/// <summary>
	/// Row in a channel list; DoToggle turns a log channel on or off by its integer value.
	/// </summary>
	public class ConsoleLogChannelEntryComponent : MonoBehaviour
	{
		public Toggle Toggle;
		public Text ChannelLabel;
		public Logging.LogChannel TargetChannel;

		public void Setup(Logging.LogChannel channel)
		{
			this.TargetChannel = channel;
			this.ChannelLabel.text = TargetChannel.ToString();
		}

		public void DoToggle(bool isActive)
		{
			if (isActive)
			{
				Zenlevel.Logging.HogLog.EnableChannel((int) this.TargetChannel, TargetChannel.ToString());
			}
			else
			{
				Zenlevel.Logging.HogLog.SuppressChannel((int) this.TargetChannel);
			}
		}
	}

	public class ConsoleLogger : ASingleton<ConsoleLogger>
	{
		[SerializeField] private GameObject viewPrefab;
		[SerializeField] private DebugConsoleLogEntry entryPrefab;
		private readonly List<DebugConsoleLogEntry> logs = new List<DebugConsoleLogEntry>();

		private ConsoleLoggerBinder binder;
		private GameObject content;

		[SerializeField] private int maxEntries = 200;

		public bool ConsoleEnabled = true;

		private List<string> legacyLogs = new List<string>();

		/// <summary>
		/// Non-debug builds remove the component before anything is created or subscribed.
		/// </summary>
		protected override void Awake()
		{
			if (!Debug.isDebugBuild)
			{
				Destroy(this);
				return;
			}

			base.Awake();

			content = Instantiate(viewPrefab);
			binder = content.GetComponent<ConsoleLoggerBinder>();

			content.SetActive(false);

			binder.ClearBtn.onClick.AddListener(Clear);
			binder.CloseBtn.onClick.AddListener(Hide);
			binder.MailBtn.onClick.AddListener(DeployEmail);

			// This event is static, so OnDestroy must unsubscribe from it.
			Application.logMessageReceived += OnLogMessageReceived;
		}

		private void Start()
		{
			content.transform.SetParent(ASingleton<DebugCanvas>.Instance.GameObject.transform, false);
		}

		public void Show()
		{
			if (!content.activeSelf)
			{
				content.transform.SetAsLastSibling();
				content.SetActive(true);
			}
		}

		public void Hide()
		{
			content.SetActive(false);
		}

		void OnDestroy()
		{
			Application.logMessageReceived -= OnLogMessageReceived;
		}

		public void Clear()
		{
			foreach (var log in logs)
			{
				Destroy(log.gameObject);
			}

			logs.Clear();
		}

		private void OnLogMessageReceived(string logString, string stackTrace, LogType type)
		{
			if (!ConsoleEnabled)
			{
				return;
			}

			var entry = Instantiate(entryPrefab);
			entry.transform.SetParent(binder.Container, false);
			entry.gameObject.SetActive(true);
			entry.SetData(logString, stackTrace, type);
			logs.Add(entry);

			// Streaming logs shouldn't switch Console Logger to show up
			if (type != LogType.Log && type != LogType.Warning)
				Show();

			// With a limit of 200, the 201st entry archives the oldest one and keeps 200 visible.
			if (logs.Count > maxEntries)
				ArchiveTop();
		}

		private void ArchiveTop()
		{
			// Destroy is deferred to the end of the frame, so the entry can still be read after
			// the call.
			Destroy(logs[0].gameObject);
			legacyLogs.Add(logs[0].GetStack());
			logs.RemoveAt(0);
		}

		public void DeployEmail()
		{
			var logContent = String.Empty;
			string caption = String.Format("HOG Console Dump: {0} - {1}",
				System.DateTime.Now.ToLongDateString(),
				System.DateTime.Now.ToLongTimeString());


			// Pieces are joined with %0A%0A, an encoded blank line, so the body is already escaped
			// when it is placed in the mailto URL.
			for (var i = 0; i < legacyLogs.Count; i++)
			{
				logContent += Utils.EscapeURL(legacyLogs[i]) + "%0A%0A";
			}

			for (var i = 0; i < logs.Count; i++)
			{
				logContent += logs[i].GetEscapedURILogText() + "%0A%0A";
			}

			Application.OpenURL(string.Format("mailto:{0}?subject={1}&body={2}",
				ConfigManager.Instance.DebugConfig.DebugEmail, Utils.EscapeURL(caption), logContent));
		}
	}

	class HOGConsoleCheat : CheatMenu.Item
	{
		[CheatMenu.Button("Open Console Log")]
		public void OpenConsoleLog()
		{
			ConsoleLogger.Instance.Show();
		}
	}
}
