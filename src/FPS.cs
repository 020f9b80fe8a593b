/*
 * Shows an on-screen frame rate: one label with the instantaneous 1/deltaTime and one with an
 * integer average of the samples taken in OnGUI calls during the last second.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class FPS : MonoBehaviour
{
    float timer;
    int totalFPSsum, totalFPScount, currentFPS;
    GUIStyle style = new GUIStyle();

    void Start()
    {
        style.fontSize = 16;
        timer = Time.time;
    }

    void OnGUI()
    {
        Rect rect = new Rect(50, 50, 150, 150);
        GUI.Label(rect, "AvgFPS " + currentFPS, style);

        Rect rectAssign = new Rect(50, 100, 150, 150);
        GUI.Label(rectAssign, "FPS " + 1 / Time.deltaTime, style);

        if(Time.time < timer + 1f) 
        {
        float FPS = 1 / Time.deltaTime;

        totalFPSsum = totalFPSsum + (int)FPS;

        totalFPScount ++;
        }

        else
        {
            // With no samples in the window the previous average stays shown; samples 60, 58 and
            // 61 give 179 / 3 = 59 after integer truncation.
            if (totalFPScount > 0)
            {
                currentFPS = totalFPSsum / totalFPScount;
            }
            timer = Time.time;
            totalFPSsum = 0;
            totalFPScount = 0;
        }
    }
}
