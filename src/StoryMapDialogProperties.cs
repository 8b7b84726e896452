/*
 * Dialog properties for the story map. They carry the chapter id to select, which defaults to -1,
 * and pass false to the base DialogProperties.
 */
using System;
using UnityEngine;
using Zenlevel.HOG.UI;
using Zenlevel.HOG.Audio;
using Zenlevel.HOG.Inventory.Items;
using Zenlevel.HOG.Model;
using Zenlevel.HOG.Messaging;
using Zenlevel.HOG.Timer;
using Zenlevel.HOG.TutorialSystem;

[Serializable]
public class StoryMapDialogProperties : DialogProperties
{
    private int selectedChapterId = -1;

    public StoryMapDialogProperties() : base(false)
    {
    }

    #region Properties

    public int SelectedChapterId { get { return selectedChapterId; } set { selectedChapterId = value; } }

    #endregion
}
