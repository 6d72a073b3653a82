/*
 * Draws the frame time and frame rate in red at the top left, with the font sized at 2% of screen
 * height.
 */
using UnityEngine;

public class FPSDisplay : MonoBehaviour
{
    float deltaTime = 0.0f;

    void Update()
    {
        // Moves the average 10% toward each new frame time, which smooths out single-frame spikes.
        deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
    }

    void OnGUI()
    {
        GUIStyle style = new GUIStyle();

        int w = Screen.width, h = Screen.height;

        Rect rect = new Rect(0, 0, w, h * 2 / 100);
        style.alignment = TextAnchor.UpperLeft;
        style.fontSize = h * 2 / 100;
        style.normal.textColor = Color.red;
        float msec = deltaTime * 1000.0f;
        float fps = 1.0f / deltaTime;
        string text;
        if (fps < 10000)
            text = string.Format(" {0:0.0} ms ({1:0.} fps)", msec, fps);
        else
            text = string.Format(" > 10000 fps");
        GUI.Label(rect, text, style);
    }
}
