/*
 * A singleton that keeps a list of callbacks and runs each one once its delay has passed, measured
 * in game time or unscaled real time depending on its mode. When enabled on an object named
 * GameManager, it replaces itself with a hidden persistent object that survives level loads. A
 * separate forwarder object reports each scene unloading, and that report drops every callback not
 * marked to persist.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Random = UnityEngine.Random;

// Executes functions after a delay
public class DelayedExecution : Singleton<DelayedExecution>
{
    private const string PersistentInstanceName = "DelayedExecution";

    private struct Callback
    {
        public Action callbackFunction;
        public float creationTime;
        public float delaySeconds;
        public bool persistWhenLoading;
        public Mode mode;
    }

    public enum Mode
    {
        Normal, // After X Seconds, scaled by Time.timescale (default)
        RealTime, //After X Seconds, Unscaled (Not Modified by Pause)
    }

    private readonly List<Callback> callbacks = new List<Callback>();

    public static void AddDelayedCallback(float delayInSeconds, Action callback, bool persistWhenLoading = false, Mode mode = Mode.Normal)
    {
        // creationTime is read from the same clock that Update later checks for this mode. For
        // example, a 2-second Normal callback added at Time.time 10 runs on the first Update where
        // Time.time is 12 or more.
        Instance.callbacks.Add(new Callback
                               {
                                   callbackFunction = callback,
                                   creationTime = (mode == Mode.Normal ? Time.time : Time.realtimeSinceStartup),
                                   delaySeconds = delayInSeconds,
                                   persistWhenLoading = persistWhenLoading,
                                   mode = mode,
                               });
    }

    // Callback from SceneUnloadingEventForwarder
    private void OnSceneUnloading()
    {
        callbacks.RemoveAll(cb => !cb.persistWhenLoading);
    }

    private void OnLevelWasLoaded(int levelID)
    {
        // The forwarder object is not kept across loads, so the persistent instance creates a new
        // one after each level load.
        if (name == PersistentInstanceName)
        {
            MakeSceneUnloadingListener();
        }
    }

    private void MakeSceneUnloadingListener()
    {
        // Can't detect OnDestroy, so spawn a child to pass the message back to the singleton
        var child = new GameObject("SceneUnloadingEventForwarder");
        child.hideFlags = HideFlags.HideInHierarchy;
        var eventForwarder = child.AddComponent<SceneUnloadingEventForwarder>();
        eventForwarder.SceneUnloading += OnSceneUnloading;
    }

    void OnEnable()
    {
        if (name == "GameManager") // Set up persistent gameobject
        {
            // An instance that is not the singleton removes only its own component.
            if (Instance != this)
            {
                DestroyImmediate(this); // Don't destroy the gameobject because not all execution has started yet (e.g. for another OnEnable call)
            }
            else
            {
                // The singleton removes itself from GameManager, moves its role to a new hidden
                // object that is kept across loads, and points Instance at that object.
                DestroyImmediate(this);
                var gameObject = new GameObject(PersistentInstanceName);
                var persistentSelf = gameObject.AddComponent<DelayedExecution>();
                persistentSelf.MakeSceneUnloadingListener();
                DontDestroyOnLoad(gameObject);
                gameObject.hideFlags = HideFlags.HideAndDontSave;
                Instance = persistentSelf;
            }
        }
    }

    void Update()
    {
        callbacks.RemoveAll(
            callback =>
            {
                var creationTime = callback.creationTime;
                var delay = callback.delaySeconds;
                var currentTime = (callback.mode == Mode.Normal ? Time.time : Time.realtimeSinceStartup);
                if (creationTime + delay <= currentTime)
                {
                    // A null entry is logged and dropped without being called.
                    if (callback.callbackFunction == null)
                    {
                        Debug.LogError("DelayedExecution: Callback target or function is null.");
                        return true;
                    }

                    // An exception thrown by a callback is logged as a warning. The entry is still
                    // removed, so it is never retried.
                    try
                    {
                        callback.callbackFunction();
                    }
                    catch(Exception)
                    {
                        Debug.LogWarning("DelayedExecution: Missing Callback Function");
                    }

                    return true;
                }
                return false;
            });
    }
}
