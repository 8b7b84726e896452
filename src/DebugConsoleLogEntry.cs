/*
 * Displays one captured log message as a tappable row in a debug console. SetData fills the short
 * message and a hidden message-plus-stack text, tints the button by log type and stamps the local
 * time. Click toggles between Contract and Extend, which change the row's preferred layout height
 * and show or hide the stack text. GetEscapedURILogText packs the type, time and stack into one
 * URL-escaped string.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Zenlevel.HOG;

public class DebugConsoleLogEntry : MonoBehaviour {
    [SerializeField]
    private Text log;
    [SerializeField]
    private Text trace;
    [SerializeField]
    private LayoutElement layoutElement;
    [SerializeField]
    private Button button;

    [SerializeField]
    private float closedHeight = 120f;
    [SerializeField]
    private float openHeight = 400f;

    /// <summary>
    /// Records which of the two heights is applied so Click knows which way to toggle; it starts
    /// false, matching SetData hiding the trace.
    /// </summary>
    private bool isExpanded;

    private Color errorCol = new Color(1.0f, 0.5803922f, 0.5803922f, 1);
    private Color assertCol = new Color(0.9882353f, 0.827451f, 1.0f, 1f);
    private Color warningCol = new Color(1.0f, 1.0f, 0.57254905f, 1);
    private Color logCol = new Color(0.7058824f, 0.7058824f, 0.7058824f, 1);

    private DateTime timeCreated;
	private LogType logType;

	public void SetData(string logString, string stackTrace, LogType logType)
	{
        log.text = logString;
        trace.text = string.Format("{0} \n \n {1}", logString, stackTrace);
		trace.enabled = false;
		// ColorBlock is a struct, so this is a copy; the tint takes effect only when the copy is
		// assigned back to button.colors after normalColor is changed.
		var buttonColor = button.colors;

        Color col = Color.white;
        switch (logType)
        {
            case LogType.Error:
				col = this.errorCol;
				break;
            case LogType.Assert:
				col = this.assertCol;
				break;
            // Exceptions share the error tint.
            case LogType.Exception:
				col = this.errorCol;
				break;
            case LogType.Warning:
				col = this.warningCol;
				break;
            case LogType.Log:
				col = this.logCol;
				break;
        }
        button.GetComponent<Image>().color = col;
		buttonColor.normalColor = col;
		button.colors = buttonColor;
        // Local time, used only for the header of the exported text.
        timeCreated = DateTime.Now;
		this.logType = logType;
    }

	public string GetEscapedURILogText ()
	{
		string logText = string.Format ("[{0} at {1},{2}]\n",this.logType, this.timeCreated.ToLongDateString (), this.timeCreated.ToLongTimeString ());
		// SetData always leaves the trace text non-empty because of the separators in its format
		// string, so this branch is reached only if the text was never set or was changed
		// elsewhere.
		if (string.IsNullOrEmpty (trace.text)) {
			logText += "[EMPTY]\n";
		} else {
			logText += this.trace.text + "\n";
		}
		return Utils.EscapeURL (logText);
	}

    public void Click()
    {
        if (isExpanded)
        {
            Contract();
        }
        else
        {
            Extend();
        }
	}

    public void Contract()
    {
        layoutElement.preferredHeight = closedHeight;
		trace.enabled = false;
        isExpanded = false;
    }

    public void Extend()
    {
        layoutElement.preferredHeight = openHeight;
		trace.enabled = true;
        isExpanded = true;
    }

    public string GetStack()
    {
        return trace.text;
    }
}
