/*
 * Base for level loaders. On enable it initialises the rigidbody cache and refreshes the speaker
 * mode through AudioManager. It exposes three level events that derived loaders raise, plus a
 * cached Instance lookup. Derived loaders override CurrentLevel and call base.OnEnable before
 * their own setup.
 */
using System;
using System.Collections;
using UnityEngine;


#region

#endregion

/// <summary>
///     Base loader class for every level.
/// </summary>
public class LevelLoader : MonoBehaviour
{
    public static readonly float SceneScanIntervals = 1.0f;

    private bool _isScanningScene;

    /// <summary>
    /// These are public delegate fields rather than events, so any caller can assign or invoke
    /// them; raisers check for null first.
    /// </summary>
    public Action<GameLevel> ScenePreloaded;
    public Action<GameLevel> SceneLoaded;
    public Action<GameLevel> SceneReset;

    private static LevelLoader _instance;

    private void Awake()
    {
        if (!Application.isPlaying)
            return;
    }

    /// <summary>
    /// Logs an error and returns Level00 when a derived loader does not override it.
    /// </summary>
    public virtual GameLevel CurrentLevel
    {
        get
        {
            Debug.LogError("Derived loader did not implement the " +
                           "CurrentLevel proprety. Game logic cannot identify " +
                           "the loader's level via code.", gameObject);
            return GameLevel.Level00;
        }
    }

    /// <summary>
    /// Caches the first loader found in the scene. When none is found it returns null without
    /// caching, so each later call searches again.
    /// </summary>
    public static LevelLoader Instance
    {
        get
        {
            if (_instance != null)
                return _instance;

            LevelLoader levelLoader = Find.FirstInScene<LevelLoader>();
            if (levelLoader != null)
            {
                _instance = levelLoader;
                return levelLoader;
            }
            return _instance;
        }
    }

    /// <summary>
    /// Caches rigidbody data every SceneScanIntervals seconds for as long as the coroutine runs.
    /// </summary>
    private IEnumerator ScanScene()
    {
        while (true)
        {
            //Get all rigidbodies and add them to the cache

            RigidbodySerializer.CacheActiveRigidbodyData();

            yield return new WaitForSeconds(SceneScanIntervals);
        }
    }

    protected virtual void OnEnable()
    {
        Debug.LogError("README README - Initialising Rigidbody Serialisation - This must happen once per level");
        RigidbodySerializer.InitialiseCache();
        if (!_isScanningScene)
        {
            _isScanningScene = true;
        }

        AudioManager.RefreshSpeakerMode5_1();
    }

    protected virtual void OnDisable()
    {
        if (_isScanningScene)
        {
            _isScanningScene = false;
        }
    }
}
