/*
 * A test harness that registers three test dialogs and one panel with the UIManager singleton in
 * Start. Each T key press then runs the next step of a nine-step cycle: open two dialogs normally,
 * open a third with ForceForeground properties, close all three in reverse order, show and hide
 * the panel, and reset. TestDialogController only adds a log line when its properties are set, and
 * TestPanelController adds nothing to its base.
 */
using Zenlevel.HOG;
using Zenlevel.HOG.UI;
using DG.Tweening;
using UnityEngine;

public class TestDialogController : ADialogScreenController<DialogPropertiesExtended>
{
	protected override void OnPropertiesSet()
	{
		base.OnPropertiesSet();
		Debug.Log("Stuff is set!");
	}
}

public class TestPanelController : APanelScreenController
{

}

public class UITester : MonoBehaviour
{
	public TestDialogController testDialog;
	public TestDialogController testDialog1;
	public TestDialogController testDialog2;
	public TestPanelController testPanel;

	int count = 0;

	private void Start()
	{
		ASingleton<UIManager>.Instance.RegisterDialog<TestDialogController>("TestDialog", testDialog);
		ASingleton<UIManager>.Instance.RegisterDialog<TestDialogController>("TestDialog1", testDialog1);
		ASingleton<UIManager>.Instance.RegisterDialog<TestDialogController>("TestDialog2", testDialog2);
		ASingleton<UIManager>.Instance.RegisterPanel<TestPanelController>("TestPanel", testPanel);
	}

	// Update is called once per frame
	void Update()
	{
		if(Input.GetKeyDown(KeyCode.T))
		{
			switch(count)
			{
				case 0:
					ASingleton<UIManager>.Instance.OpenDialog("TestDialog");
					break;
				case 1:
					ASingleton<UIManager>.Instance.OpenDialog("TestDialog1");
					break;
				case 2:
					// SuppressPrefabProperties is true here, so the dialog layer takes
					// ForceForeground from these properties rather than from the prefab. The
					// dialog is therefore shown at once over whatever dialog is current instead of
					// waiting in the queue.
					DialogPropertiesExtended prop = new DialogPropertiesExtended(DialogPriority.ForceForeground, true, true);
					ASingleton<UIManager>.Instance.OpenDialog<DialogPropertiesExtended>("TestDialog2", prop);
					break;
				case 3:
					ASingleton<UIManager>.Instance.CloseDialog("TestDialog2");
					break;
				case 4:
					ASingleton<UIManager>.Instance.CloseDialog("TestDialog1");
					break;
				case 5:
					ASingleton<UIManager>.Instance.CloseDialog("TestDialog");
					break;
				case 6:
                    ASingleton<UIManager>.Instance.ShowPanel("TestPanel");
					break;
				case 7:
                    ASingleton<UIManager>.Instance.HidePanel("TestPanel");
					break;
				case 8:
					// Setting -1 lets the increment below bring count back to 0, so the ninth
					// press only restarts the cycle.
					count = -1;
					break;
			}
			count++;
		}
	}
}
