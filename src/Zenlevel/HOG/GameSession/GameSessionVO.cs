/*
 * Describes one requested play session: the location and scene to load, the chapter, the mode,
 * story and replay flags, and the screen to return to. It also holds an optional UI element that
 * animates the energy cost. Fields set in the constructor are readonly, while the rest can be
 * filled in before the request is dispatched. During play, the controller appends camera hints to
 * the same object, and a restart reuses it.
 */
using System;
using System.Collections.Generic;
using Zenlevel.HOG.GameMode;
using Zenlevel.HOG.Inventory.Items;
using Zenlevel.HOG.StateMachine;
using Zenlevel.HOG.UI.Metagame;
using Zenlevel.HOG.UI.Metagame.Boosters;
using UnityEngine;

namespace Zenlevel.HOG.GameSession
{
    public class GameSessionVO
    {
        public readonly int LocationItemId;
        public readonly int ChapterItemId;
        public readonly bool IsStoryMode;
        public readonly bool IsReplay;
        public bool IsMasteryPlay;
        public readonly String SceneName;
        public readonly GameModeType GameMode;
        public readonly string StoryFSMAssetName;
        public readonly float SessionDuration;

        public NavbarDestination Destination;
        public RectTransform TriggerUIElement;

        /// <summary>
        /// Omitted arguments default to -1 for the chapter and duration, which marks them as unset.
        /// HOGGameModeType always starts as Classic and can only be changed afterwards through its
        /// setter.
        /// </summary>
        public GameSessionVO(int locationId, string sceneName, int chapterId = -1, GameModeType mode = GameModeType.HiddenObject, bool storyMode = false, string storyFsmAssetName = null, bool replay = false, float sessionDuration = -1)
        {
            LocationItemId = locationId;
            GameMode = mode;
            IsStoryMode = storyMode;
            IsReplay = replay;
            SceneName = sceneName;
            ChapterItemId = chapterId;
            StoryFSMAssetName = storyFsmAssetName;
            HOGGameModeType = HOGGameModeType.Classic;

            hints = new List<CameraHint>();
            SessionDuration = sessionDuration;
        }

        [EnumFlagsAttribute]
        public BoosterType ActiveBoosters;

        /// <summary>
        /// Holds one entry per camera hint signal received during the session, pairing the hint
        /// sprite with the object's localisation id.
        /// </summary>
        public List<CameraHint> hints = new List<CameraHint>();

        public struct CameraHint
        {
            public Sprite sprite;
            public string locaId;
            
            public CameraHint(Sprite sprite, string locaId)
            {
                this.sprite = sprite;
                this.locaId = locaId;
            }
        }

        /// <summary>
        /// In story mode this prefab is instantiated once the scene has loaded, so it must be
        /// assigned before then.
        /// </summary>
        public StateMachineComponent StoryFSM { get; set; }

        public HOGGameModeType HOGGameModeType { get; set; }

        public bool IsFreePlay { get; set; }
    }
}
