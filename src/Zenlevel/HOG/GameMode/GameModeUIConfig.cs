/*
 * Asset listing a game mode's UI panel ids; PanelIds returns the serialized array itself, not a
 * copy.
 */
using UnityEngine;

namespace Zenlevel.HOG.GameMode
{
	[CreateAssetMenu(fileName = "GameModeUIConfig", menuName = "Configuration/Gameplay/GameMode UI")]
	public class GameModeUIConfig : ScriptableObject 
	{
		[SerializeField]
		private string[] panelIds;
	    public string[] PanelIds
	    {
	        get
	        {
	            return panelIds;
	        }
	    }
	}
}
