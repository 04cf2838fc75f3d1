using UnityEngine;

public class AdaptiveVsync : MonoBehaviour
{
    float accum = 0; // FPS accumulated over the interval
    int frames = 0; // Frames drawn over the interval
    float timeleft; // Left time for current interval

    float updateInterval = 0.2f; // How often should the number update
    Color fpsColor = Color.green; // The color of the text

    string fpstext; // The fps text

	void Start()
	{
	}
	
	void Update()
	{
        // Only run this on PS4 or Xbox One
        if (Application.platform != RuntimePlatform.PS4 &&
            Application.platform != RuntimePlatform.XboxOne) {
            return;
        }

        timeleft -= Time.deltaTime;
        // Adds this frame's rate scaled by timeScale, so a slowed game reads as a lower rate.
        accum += Time.timeScale / Time.deltaTime;
        ++frames;

        // Interval ended - adjust vsync and start new interval
        if (timeleft <= 0.0) {
            float newFps = accum / frames;
            // Between 54 and 60 fps neither branch runs, keeping the current setting to avoid
            // flipping back and forth.
            if (newFps < 54 && QualitySettings.vSyncCount != 0){
                Debug.Log("Fps dropped, turning vsync off");
                QualitySettings.vSyncCount = 0;
            }else if (newFps > 60 && QualitySettings.vSyncCount != 1){
                Debug.Log("Fps stable, turning vsync on");
                QualitySettings.vSyncCount = 1;
            }

            timeleft = updateInterval;
            accum = 0.0F;
            frames = 0;
        }
	}
}
