/*
 * State machine component bound to one tutorial by its serialized id. TutorialItem looks the
 * tutorial up in the player's model on every read. Id falls back to the serialized id when the
 * lookup yields null. FinishTutorial reports that id to TutorialManager.
 */
using Zenlevel.HOG.Inventory.Items;
using Zenlevel.HOG.Model;
using Zenlevel.HOG.Profile;
using Zenlevel.HOG.TutorialSystem;
using Zenlevel.HOG.UI;
using UnityEngine;

namespace Zenlevel.HOG.StateMachine
{
	public class TutorialStateMachineComponent : StateMachineComponent
    {
        [SerializeField, ForeignKey(typeof(Tutorial))]
        private int tutorialId = -1;

        private Tutorial tutorialItem;

        public Tutorial TutorialItem
        {
            get
            {
                // The out argument overwrites tutorialItem on every read, so a value assigned
                // through the setter lasts only until the next lookup.
                ModelManager.Instance.Player.TryGetItem(tutorialId, out tutorialItem);
                return tutorialItem;
            }
            set
            {
                tutorialItem = value;
                // Setting null throws, since value.Id is read.
                tutorialId = value.Id;
            }
        }

        public int Id
        {
            get
            {
                if(TutorialItem == null)
                {
                    return tutorialId;
                }
                return TutorialItem.Id;
            }
        }

        public void FinishTutorial()
        {
            TutorialManager.Instance.FinishTutorial(Id);
		}
	}
}
