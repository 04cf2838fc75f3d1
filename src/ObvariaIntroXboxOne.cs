/*
 * Holds settings and state for an Xbox One intro movie: the movie file name, timing values in
 * seconds, frame size, playback flags, a scene load operation, a list of renderers, and static
 * fields shared by all instances.
 */
using UnityEngine;
using System.Collections.Generic;


public class ObvariaIntroXboxOne : MonoBehaviour
{

    public string m_movieFileName;
    public float m_prePlaybackDelayTime = 0.0f;
    public float m_postPlaybackHoldTime = 0.0f;
    public float m_postPlaybackFadeTime = 1.0f;
    public int m_movieWidth;
    public int m_movieHeight;

    private bool m_issuePluginEvent = false;

    private bool m_isPlaying = false;
    private bool m_isPaused = false;
    private bool m_playbackJustFinished = false;
    AsyncOperation async;

    private static bool m_initialized = false;

    public List<Renderer> ActivePlayerRenderers;

    /// <summary>
    /// Static, so it is a single reference shared by all instances.
    /// </summary>
    static ObvariaIntroXboxOne g_Self = null;

    /// <summary>
    /// Static, so it is one flag shared across instances.
    /// </summary>
    static bool allowSceneActivate = false;
}
