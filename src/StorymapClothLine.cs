/*
 * Draws a wavy line by repeating one animation curve curveAmount times along x in a LineRenderer,
 * rebuilt on Start and on every inspector change; SetPosition only slides the object horizontally.
 */
using UnityEngine;

public class StorymapClothLine : MonoBehaviour
{
    public AnimationCurve curve;
    public int numSegmentsPerCurve;
    public int curveAmount;
    public Vector2 curveSize;
    public LineRenderer line;

    void Start()
    {
        this.GenerateLine();
    }

    void OnValidate()
    {
        GenerateLine();
    }

    void GenerateLine()
    {
        line.positionCount = numSegmentsPerCurve * curveAmount;

        float xStepSize = curveSize.x / numSegmentsPerCurve;
        float x = 0;
        int vertexIndex = 0;

        for (int i = 0; i < curveAmount; i++)
        {
            for (int j = 0; j < numSegmentsPerCurve; j++)
            {
                // Samples t = j / numSegmentsPerCurve, which never reaches 1; with 4 segments,
                // width 8 and 2 repeats, vertices fall at x 0, 2, ..., 14.
                float y = Mathf.Lerp(0, curveSize.y, curve.Evaluate((float)j / numSegmentsPerCurve));
                line.SetPosition(vertexIndex, new Vector3(x, y, 0));
                x += xStepSize;
                vertexIndex++;
            }
        }
    }

    public void SetPosition(float positionX)
    {
        this.transform.position = new Vector3(positionX, this.transform.position.y, this.transform.position.z);
    }
}
