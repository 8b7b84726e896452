/*
 * Shows a smoothed frame time and frame rate as white text at the top left, and a cheat-menu
 * button flips the enabled state of one FPSDisplay found in the scene.
 */
using UnityEngine;
using Zenlevel.HOG.CheatMenu;

public class FPSDisplay : MonoBehaviour
{
    private float deltaTime = 0.0f;
	
	void Update ()
    {
        // Moves the average a tenth of the way toward the latest frame time. For example, 0.020
        // with a 0.030 frame becomes 0.021.
        this.deltaTime += (Time.deltaTime - this.deltaTime) * 0.1f;
    }

    void OnGUI()
    {
        int w = Screen.width, h = Screen.height;

        GUIStyle style = new GUIStyle();

        Rect rect = new Rect(0, 0, w, h * 2 / 100);
        style.alignment = TextAnchor.UpperLeft;
        style.fontSize = h * 4 / 100;
        style.normal.textColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);

        float msec = this.deltaTime * 1000.0f;
        float fps = 1.0f / this.deltaTime;

        string text = string.Format("{0:0.0} ms ({1:0.} fps)", msec, fps);
        GUI.Label(rect, text, style);
    }
}

public class FPSCheat : CheatMenu.Item
{
	[CheatMenu.Button("Toggle FPS Display")]
	public void ToggleFPS() {
		FPSDisplay fps = UnityEngine.Object.FindObjectOfType<FPSDisplay>();
		if (fps != null) {
			fps.enabled = !fps.enabled;
		}
	}
}
