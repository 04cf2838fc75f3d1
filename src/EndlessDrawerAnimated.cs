/*
 * Runs a drawer through a fixed sequence of animation clips. It smashes and retracts over and over
 * against the first blocker, extends once that blocker is cleared, then repeats the same against
 * the second blocker and then a third. Once the player leaves, it plays a final retract. The event
 * handlers subscribed in OnEnable only queue a state in nextState, and SmashAndRetract applies it
 * after a whole cycle, so blocker changes take effect only between cycles. PlayerLeftEndlessDrawer
 * is the one path that sets currentState at once. A single AnimateDrawer coroutine walks the
 * phases in order, and the Smash, Retract, Extend and AudioVisualEffects helpers each branch on
 * currentState as it is when they run.
 */
using System.Collections;
using UnityEngine;

public class EndlessDrawerAnimated : EventBase
{
    /// <summary>
    /// Makes the player's exit handling run only once.
    /// </summary>
    private bool eventCompleted = false;

    [SerializeField]
    private PhysicsEventForwarder retractDrawerTrigger;

    private Rigidbody playerRB;

    [SerializeField]
    private UnlockWhenRemoved firstBlocker;

    [SerializeField]
    private BetterTrigger secondBlocker;

    [SerializeField]
    private BetterTrigger secondBlockerPlayerTrigger;

    [SerializeField]
    private Rigidbody secondBlockerDoor;

    [SerializeField]
    private GameObject firstBlockerGO;

    [SerializeField]
    private ParticleSystem[] firstBlockerParticleSystems;

    [SerializeField]
    private ParticleSystem[] secondBlockerParticleSystems;

    [SerializeField]
    private PlayerAudioSource audioSmash;

    [SerializeField]
    private PlayerAudioSource audioPiano;

    [SerializeField]
    private PlayerAudioSource audioExtendMusicalMadness;

    [SerializeField]
    private CameraShake.CameraShakeData smashCameraShake;

    /// <summary>
    /// These must match clip names on this object's Animation component, because PlayAndWait looks
    /// them up by string.
    /// </summary>
    private const string smash1 = "Endless_Drawer_Smash_1";
    private const string smash2 = "Endless_Drawer_Smash_2";
    private const string smash3 = "Endless_Drawer_Smash_3";
    private const string retract1 = "Endless_Drawer_Retract_1";
    private const string retract2 = "Endless_Drawer_Retract_2";
    private const string retract3 = "Endless_Drawer_Retract_3";
    private const string retractFinal = "Endless_Drawer_Retract_Final";
    private const string extend1 = "Endless_Drawer_Extend_1";
    private const string extend2 = "Endless_Drawer_Extend_2";

    [SerializeField]
    private float pauseDurationMin = 0.5f;

    [SerializeField]
    private float pauseDurationMax = 1.5f;

    [SerializeField]
    private GamepadVibration.VibrationSettings smashControllerVibration = new GamepadVibration.VibrationSettings(true, 0.5f, 0.5f, 1f, 0f, false, null);

    [SerializeField]
    private GamepadVibration.VibrationSettings firstReleaseControllerVibration = new GamepadVibration.VibrationSettings(true, 0.5f, 0.5f, 1f, 0f, false, null);

    [SerializeField]
    private GamepadVibration.VibrationSettings secondReleaseControllerVibration = new GamepadVibration.VibrationSettings(true, 0.5f, 0.5f, 1f, 0f, false, null);

    private Animation anim;

    /// <summary>
    /// The phase that is playing now. Every helper coroutine chooses its clip or its effects from
    /// this value.
    /// </summary>
    private DrawerState currentState;

    /// <summary>
    /// A state queued by the event handlers. None means nothing is pending, and a later queue call
    /// overwrites an earlier one.
    /// </summary>
    private DrawerState nextState;

    protected override void OnEnable()
    {
        base.OnEnable();
        anim = GetComponent<Animation>();
        playerRB = AssetManager.Player.GetComponent<Rigidbody>();
        retractDrawerTrigger.TriggerEnter += PlayerLeftEndlessDrawer;
        firstBlocker.RigidbodyRemoved += FirstBlockerRemoved;
        secondBlocker.Entered += SecondBlockerEntered;
        secondBlockerPlayerTrigger.Entered += SecondBlockerPlayerTriggerEntered;
        // Keeps the second blocker's door frozen until the player reaches it (see
        // SecondBlockerPlayerTriggerEntered).
        secondBlockerDoor.isKinematic = true;
        // Sets the starting phase before the sequence starts, because AnimateDrawer's first loop
        // runs only while the state is Blocker1.
        currentState = DrawerState.Blocker1;
        StartCoroutine(AnimateDrawer());
    }

    private void SetState(DrawerState state)
    {
        if (currentState != state)
        {
            if (Debug.isDebugBuild)
            {
                Debug.Log(string.Format("Setting DrawerState to '{0}'", state));
            }
            currentState = state;
        }
    }

    /// <summary>
    /// Applies the queued state and resets nextState to None so it can't be applied twice. A None
    /// or identical value leaves everything unchanged.
    /// </summary>
    private void SetState()
    {
        if (currentState != nextState && nextState != DrawerState.None)
        {
            if (Debug.isDebugBuild)
            {
                Debug.Log(string.Format("Setting DrawerState to '{0}'", nextState));
            }
            currentState = nextState;
            nextState = DrawerState.None;
        }
    }

    private void SetNextState(DrawerState state)
    {
        if (Debug.isDebugBuild)
        {
            Debug.Log(string.Format("Setting NEXT DrawerState to '{0}'", state));
        }
        nextState = state;
    }

    /// <summary>
    /// Lets the door fall or be pushed once the player's own rigidbody enters the trigger in front
    /// of it.
    /// </summary>
    private void SecondBlockerPlayerTriggerEntered(Collider collider)
    {
        if (collider.attachedRigidbody == playerRB)
        {
            secondBlockerDoor.isKinematic = false;
        }
    }

    private void FirstBlockerRemoved()
    {
        if (Debug.isDebugBuild)
        {
            Debug.Log("Endless Drawer: First blocker removed");
        }
        SetNextState(DrawerState.Extend1);
    }

    /// <summary>
    /// The door counts as removed only when its own rigidbody enters this trigger. Other colliders
    /// are ignored.
    /// </summary>
    private void SecondBlockerEntered(Collider collider)
    {
        if (collider.attachedRigidbody == secondBlockerDoor)
        {
            SecondBlockerRemoved();
        }
    }

    private void SecondBlockerRemoved()
    {
        if (Debug.isDebugBuild)
        {
            Debug.Log("Endless Drawer: Second blocker removed");
        }
        SetNextState(DrawerState.Extend2);
    }

    /// <summary>
    /// Sets nextState as well as currentState, so that the SetState() at the end of a running
    /// SmashAndRetract finds both equal and can't overwrite RetractFinal with an older queued
    /// state. Changing currentState ends whichever blocker loop is running after its current cycle.
    /// AnimateDrawer then fails every check in between and goes straight to RetractFinal.
    /// </summary>
    private void PlayerLeftEndlessDrawer(Collider collider)
    {
        if (collider.attachedRigidbody == playerRB && !eventCompleted)
        {
            eventCompleted = true;
            nextState = DrawerState.RetractFinal;
            SetState(DrawerState.RetractFinal);
        }
    }

    /// <summary>
    /// Each phase is checked once, in order. For example, a first-blocker removal queues Extend1,
    /// the Blocker1 loop applies it after its cycle and exits, and Extend plays extend1 and
    /// switches to Blocker2, so the second loop starts. A phase whose state is never reached is
    /// skipped, and the coroutine ends after the final retract.
    /// </summary>
    private IEnumerator AnimateDrawer()
    {
        // This only delays by one frame and doesn't stop the sequence.
        if (eventCompleted)
        {
            yield return null;
        }

        while (currentState == DrawerState.Blocker1)
        {
            yield return StartCoroutine(SmashAndRetract());
        }

        if (currentState == DrawerState.Extend1)
        {
            yield return StartCoroutine(Extend());
        }

        while (currentState == DrawerState.Blocker2)
        {
            yield return StartCoroutine(SmashAndRetract());
        }

        if (currentState == DrawerState.Extend2)
        {
            yield return StartCoroutine(Extend());
        }

        while (currentState == DrawerState.Blocker3)
        {
            yield return StartCoroutine(SmashAndRetract());
        }

        if (currentState == DrawerState.RetractFinal)
        {
            yield return StartCoroutine(RetractFinal());
        }
    }

    private IEnumerator AudioVisualEffects()
    {
        // All of this work runs synchronously when the coroutine is started, before its only
        // yield. Blocker3 has no case, so the third smash has no effects. Camera shake and
        // vibration happen only if the player is in the event trigger, but sound always plays. For
        // Extend1, the music starts 0.6 s after the call, begins fading at 2 s and takes 3 s to
        // fade out.
        switch (currentState)
        {
            case DrawerState.Blocker1:
                {
                    foreach (ParticleSystem particleSystem in firstBlockerParticleSystems)
                    {
                        particleSystem.Play();
                    }
                    if (IsPlayerInTrigger)
                    {
                        AssetManager.CameraBehaviour.CameraShakeAngular(smashCameraShake);
                        GamepadVibration.SetVibration(smashControllerVibration);
                    }
                    AudioManager.CheckAndPlay(audioSmash);
                    AudioManager.CheckAndPlay(audioPiano);
                    break;
                }
            case DrawerState.Blocker2:
                {
                    foreach (ParticleSystem particleSystem in secondBlockerParticleSystems)
                    {
                        particleSystem.Play();
                    }
                    if (IsPlayerInTrigger)
                    {
                        AssetManager.CameraBehaviour.CameraShakeAngular(smashCameraShake);
                        GamepadVibration.SetVibration(smashControllerVibration);
                    }
                    AudioManager.CheckAndPlay(audioSmash);
                    AudioManager.CheckAndPlay(audioPiano);
                    break;
                }
            case DrawerState.Extend1:
                DelayedExecution.AddDelayedCallback(0.6f, delegate
                {
                    audioExtendMusicalMadness.PlayAll();
                });
                DelayedExecution.AddDelayedCallback(2f, delegate
                {
                    audioExtendMusicalMadness.FadeDownAll(3f);
                });
                GamepadVibration.SetVibration(firstReleaseControllerVibration);
                break;
            case DrawerState.Extend2:
                DelayedExecution.AddDelayedCallback(0.6f, delegate
                {
                    audioExtendMusicalMadness.PlayAll();
                });
                DelayedExecution.AddDelayedCallback(1f, delegate
                {
                    audioExtendMusicalMadness.FadeDownAll(2f);
                });
                GamepadVibration.SetVibration(secondReleaseControllerVibration);
                break;
            case DrawerState.RetractFinal:
                DelayedExecution.AddDelayedCallback(0.6f, delegate
                {
                    audioExtendMusicalMadness.PlayAll();
                });
                DelayedExecution.AddDelayedCallback(3f, delegate
                {
                    audioExtendMusicalMadness.FadeDownAll(6f);
                });
                break;
        }
        yield return null;
    }

    private IEnumerator SmashAndRetract()
    {
        // Smash and Retract each read currentState separately, so a state set by
        // PlayerLeftEndlessDrawer after the smash leaves the retract with no matching case, and no
        // retract clip plays.
        yield return StartCoroutine(Smash());
        yield return StartCoroutine(Retract());
        SetState();
    }

    private IEnumerator Smash()
    {
        switch (currentState)
        {
            case DrawerState.Blocker1:
                yield return StartCoroutine(PlayAndWait(smash1));
                // Started after the smash clip has finished, so the particles, shake and sound
                // line up with the end of the clip.
                StartCoroutine(AudioVisualEffects());
                break;
            case DrawerState.Blocker2:
                yield return StartCoroutine(PlayAndWait(smash2));
                StartCoroutine(AudioVisualEffects());
                break;
            case DrawerState.Blocker3:
                yield return StartCoroutine(PlayAndWait(smash3));
                break;
        }
        yield return null;
    }

    private IEnumerator Retract()
    {
        // A random pause between the two bounds (0.5 to 1.5 s by default) before the state is
        // read. A state change during the pause therefore decides which clip plays.
        float pauseDuration = UnityEngine.Random.Range(pauseDurationMin, pauseDurationMax);
        yield return new WaitForSeconds(pauseDuration);
        switch (currentState)
        {
            case DrawerState.Blocker1:
                yield return StartCoroutine(PlayAndWait(retract1));
                break;
            case DrawerState.Blocker2:
                yield return StartCoroutine(PlayAndWait(retract2));
                break;
            case DrawerState.Blocker3:
                yield return StartCoroutine(PlayAndWait(retract3));
                break;
        }
        yield return null;
    }

    private IEnumerator Extend()
    {
        switch (currentState)
        {
            case DrawerState.Extend1:
                StartCoroutine(AudioVisualEffects());
                // The effects start together with the extend clip, not after it.
                yield return StartCoroutine(PlayAndWait(extend1));
                // Switches to the next blocker before retracting, so the Retract call below plays
                // the next blocker's clip (retract2 after extend1).
                SetState(DrawerState.Blocker2);
                yield return StartCoroutine(Retract());
                break;
            case DrawerState.Extend2:
                StartCoroutine(AudioVisualEffects());
                yield return StartCoroutine(PlayAndWait(extend2));
                SetState(DrawerState.Blocker3);
                yield return StartCoroutine(Retract());
                break;
        }
        yield return null;
    }

    private IEnumerator RetractFinal()
    {
        Debug.Log("Endless drawer is retracting");
        StartCoroutine(AudioVisualEffects());
        yield return StartCoroutine(PlayAndWait(retractFinal));
        yield return null;
    }

    private IEnumerator PlayAndWait(string animationClip)
    {
        // If the clip is already playing, this waits one frame and then restarts it anyway.
        if (anim.IsPlaying(animationClip))
        {
            if (Debug.isDebugBuild)
            {
                Debug.Log("PlayAndWait: Animation already playing!");
            }
            yield return null;
        }
        anim.Play(animationClip);
        // Waits for the clip's length as read from its AnimationState, so the caller resumes when
        // the clip has played through once.
        float waitTime = anim[animationClip].length;
        yield return new WaitForSeconds(waitTime);
    }

    /// <summary>
    /// Skips the Extend1 phase entirely by queueing Blocker2, so no extend animation plays.
    /// Unsubscribing means a later blocker removal can't queue Extend1 over it.
    /// </summary>
    public void AutoCompleteFirstBlocker()
    {
        SetNextState(DrawerState.Blocker2);
        firstBlockerGO.SetActive(value: false);
        firstBlocker.RigidbodyRemoved -= FirstBlockerRemoved;
    }

    /// <summary>
    /// Queues Blocker3 and hides both the first blocker and the second door. Unsubscribing stops a
    /// door entry from queueing Extend2 afterwards.
    /// </summary>
    public void AutoCompleteSecondBlocker()
    {
        SetNextState(DrawerState.Blocker3);
        firstBlockerGO.SetActive(value: false);
        secondBlockerDoor.gameObject.SetActive(value: false);
        secondBlocker.Entered -= SecondBlockerEntered;
    }

    private enum DrawerState
    {
        /// <summary>
        /// Used only as the "nothing queued" marker for nextState.
        /// </summary>
        None = 0,
        Blocker1 = 1,
        Blocker2 = 2,
        Blocker3 = 3,
        Extend1 = 4,
        Extend2 = 5,
        RetractFinal = 6
    }
}
