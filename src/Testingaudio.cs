/*
 * Logs the audio output sample rate and the driver's speaker-mode capabilities once at Start.
 */
using UnityEngine;
using UnityEngine.Audio;
using System.Diagnostics;
using UnityEngine.Profiling;

public class Testingaudio : MonoBehaviour
{
	void Start ()
	{
        UnityEngine.Debug.Log( "Audio Output Sample Rate: " + AudioSettings.outputSampleRate + "\nAudio Channel Caps: " + AudioSettings.driverCapabilities );

	}

}
