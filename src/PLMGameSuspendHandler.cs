/*
 * Persistent singleton exposing two callbacks; Awake attaches empty handlers so OnConstrained and
 * OnSuspendResume are non-null and can be invoked without a null check.
 */
using UnityEngine;

public class PLMGameSuspendHandler : PersistentSingleton<PLMGameSuspendHandler> {

    public System.Action<bool> OnConstrained;
    public System.Action OnSuspendResume;


    void Awake()
    {
        PLMGameSuspendHandler.EnsureInitialization();


        OnConstrained += (e) => { };

        OnSuspendResume += () => { };
    }

    void OnEnable()
    {
        PLMGameSuspendHandler.EnsureInitialization();
    }

    void OnDisable()
    {

    }

    void OnSuspend()
    {
    }

    void OnResume(double suspendDuration)
    {
    }
}
