/*
 * Each activation restarts a reveal that moves the camera from Offset to local zero and fades the
 * logo in over Duration seconds, on unscaled time so a zero timeScale does not stop it.
 */
using UnityEngine;
using UnityEngine.UI;

public class FinalCutsceneController : MonoBehaviour
{
    public Vector3 Offset;
    public float Duration;
    public Transform CameraTransform;
    public Image Logo;

    private float timer = 0;

    private float percent;

    private void OnEnable()
    {
        percent = 0;
        timer = 0;
    }

    public void Enable()
    {
        gameObject.SetActive(true);
    }

    private void Update()
    {
        if (percent < 1)
        {
            timer += Time.unscaledDeltaTime;
            percent = timer / Duration;
            CameraTransform.localPosition = Vector3.Lerp(Offset, Vector3.zero, percent);
            Logo.color = new Color(1, 1, 1, percent);
        }
    }
}
