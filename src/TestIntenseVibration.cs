/*
 * Draws a centred column of IMGUI buttons that call IntenseVibration with fixed durations,
 * intensities 0 to 9, or a pulse pattern, plus buttons to cancel vibration and quit. Each button
 * acts on the frame it is clicked.
 */
using UnityEngine;

public class TestIntenseVibration : MonoBehaviour {
	void Start () {
		
	}
	
	void Update () {
		
	}

    void OnGUI() {
        // The 400-pixel area is centred: on a 1080-pixel-wide screen it starts at x = 340.
        GUILayout.BeginArea(new Rect(Screen.width / 2f - 200, 0, 400, Screen.height));

        // The first button only logs and does not call IntenseVibration.
        if (GUILayout.Button("Vibrate 50ms", GUILayout.MaxHeight(50))) {
            Debug.Log("vib");
        }
        if (GUILayout.Button("Vibrate 50ms", GUILayout.MaxHeight(50))) {
            IntenseVibration.Instance.Vibrate(50);
        }

        if (GUILayout.Button("Vibrate 200ms", GUILayout.MaxHeight(50))) {
            IntenseVibration.Instance.Vibrate(200);
        }

        // Ten rows, each with a 50 ms and a 200 ms button for intensities 0 through 9.
        for (int intense = 0; intense < 10; intense++) {
            GUILayout.BeginHorizontal();

            if (GUILayout.Button(string.Format("Vibrate 50ms (Intensity: {0})", intense), GUILayout.MaxHeight(50))) {
                IntenseVibration.Instance.Vibrate(50, intense);
            }
            if (GUILayout.Button(string.Format("Vibrate 200ms (Intensity: {0})", intense), GUILayout.MaxHeight(50))) {
                IntenseVibration.Instance.Vibrate(200, intense);
            }

            GUILayout.EndHorizontal();
        }

        GUILayout.Space(25);

        if (GUILayout.Button("Vibrate Pattern", GUILayout.MaxHeight(50))) {
            long longPulse = 70;
            long shortPulse = 20;
            long pause = 30;
            // Pauses alternate with long or short pulses.
            long[] pattern = new long[] { pause, longPulse, pause, longPulse, pause, longPulse, pause, shortPulse, pause, shortPulse, pause, longPulse, pause, longPulse, pause, longPulse };
            IntenseVibration.Instance.Vibrate(pattern, -1);
        }

        if (GUILayout.Button("Cancel", GUILayout.MaxHeight(50))) {
            IntenseVibration.Instance.Cancel();
        }

        GUILayout.Space(25);

        if (GUILayout.Button("Exit", GUILayout.MaxHeight(50))) {
            // Application.Quit has no effect when running in the Unity Editor.
            Application.Quit();
        }

        GUILayout.EndArea();
    }
}
