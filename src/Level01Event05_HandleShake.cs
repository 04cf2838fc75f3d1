using UnityEngine;
using System.Collections;

public class Level01Event05_HandleShake : MonoBehaviour {

    public bool ignoreDependency = false;
    public string subtitleCollection;
    public GameObject door;
    public DoorBehaviour behaviour;
    public GameObject doorHandle;
    public PlayerAudioSource doorCrashSource;
    public PlayerAudioSource doorShakeSource;
    public PlayerAudioSource heartBeatSource;
    public PlayerAudioSource playerBreathSource;
    public PlayerAudioSource babyCaller;
    public DoorBehaviour endEventDoor;

    bool enteredOnce = false;

    [SerializeField] private float endDoorOpenForce = -5.0f;

    public bool EventCompleted
    {
        get;
        private set;
    }

    public float waitBeforeDoorShake = 1;

	void Start () {
	
	}

    void OnTriggerEnter(Collider col)
    {
        bool playerCollided = (col.GetComponent<Rigidbody>() == AssetManager.Player.GetComponent<Rigidbody>());
        if (!enteredOnce && playerCollided)
        {
            if (Level01Event04_Washing.isTeddyPickedUp || ignoreDependency)
            {
                Debug.Log("Enter trigger");
                enteredOnce = true;
                StartCoroutine(CoroutineDoorHandleShake());
            }
        }
    }

    IEnumerator CoroutineDoorHandleShake()
    {
        if (!string.IsNullOrEmpty(subtitleCollection))
        {
            ScreenTextManager.PostToScreen(subtitleCollection, false, 0.0f, PostToScreenType.Subtitle);

            while (!ScreenTextManager.IsFinished(subtitleCollection, PostToScreenType.Subtitle))
            {
                yield return new WaitForFixedUpdate();
            }
            yield return new WaitForSeconds(waitBeforeDoorShake);
        }

        AudioManager.CheckAndPlay(babyCaller);
        AudioManager.CheckAndPlay(playerBreathSource);

        yield return new WaitForSeconds(0.75f);

        AudioManager.CheckAndPlay(heartBeatSource);

        if(AudioManager.CheckAndPlay(doorCrashSource))
        {//Audio clip could be null
            Debug.Log("Play crash");
            while (doorCrashSource.AreAllPlaying())
            {
                yield return new WaitForFixedUpdate();
            }

            Debug.Log("Continue");
        }
        
        AudioManager.CheckAndPlay(doorShakeSource);

        for (int i = 0; i <= 6; i++)
        {
            if (doorHandle != null)
            {
                iTween.RotateTo(doorHandle,
                    iTween.Hash(
                        "rotation", new Vector3(0, -30, 0),
                        "time", 0.15f,
                        "islocal", true,
                        "easetype", iTween.EaseType.linear,
                        "looptype", iTween.LoopType.none
                    )
                );
                yield return new WaitForSeconds(0.15f * ((i == 6) ? 4 : 1));
                if (door != null && i != 6)
                {
                    Vector3 shakeVec = new Vector3(0, 0, -0.005f);
                    for (int j = 0; j < 3; j++)
                    {
                        iTween.RotateBy(door,
                            iTween.Hash(
                                "amount", shakeVec * -1,
                                "time", 0.15f,
                                "islocal", true,
                                "easetype", iTween.EaseType.linear,
                                "looptype", iTween.LoopType.none
                            )
                        );

                        yield return new WaitForSeconds(0.15f);
                    }

                    iTween.RotateTo(door,
                        iTween.Hash(
                            "rotation", new Vector3(door.transform.rotation.eulerAngles.x, 0, 0),
                            "time", 0.15f,
                            "islocal", true,
                            "easetype", iTween.EaseType.linear,
                            "looptype", iTween.LoopType.none
                        )
                    );

                    yield return new WaitForSeconds(0.15f);
                }
                if (behaviour != null && (i == 6))
                {
                    behaviour.IsLocked = false;
                    if (endEventDoor != null)
                    {
                        endEventDoor.IsLocked = false;
                        endEventDoor.GetComponent<Rigidbody>().angularVelocity = new Vector3(0f, endDoorOpenForce, 0f);
                    }
                }

                iTween.RotateTo(doorHandle,
                    iTween.Hash(
                        "rotation", new Vector3(0, 0, 0),
                        "time", 0.15f * ((i == 6) ? 5 : 1),
                        "islocal", true,
                        "easetype", iTween.EaseType.linear,
                       "looptype", iTween.LoopType.none
                    )
                );

                yield return new WaitForSeconds(0.15f);
            }
            else
            {
                Debug.LogWarning("Doorhandle is missing from Event05.", this.gameObject);
                break;
            }
            yield return new WaitForSeconds(0.6f * ((i > 0 && i < 5) ? 0.1f : 1));
        }

        babyCaller.StopAll(false);

        yield return new WaitForSeconds(1.0f);
        
        heartBeatSource.FadeDownAll(3.0f, 0.0f, true);
        playerBreathSource.FadeDownAll(3.0f, 0.0f, true);

        EventCompleted = true;
    }
}
