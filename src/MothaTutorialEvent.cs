/*
 * Drives a scripted sequence: a character waits outside, opens a door, walks to the player, bends
 * down and picks the player up. It then carries the player to a crib, puts it down, turns and
 * walks out. Update adds frame time to currentWait1 and re-enters the chain from OpenDoor every
 * frame. Each stage starts its animation once, guarded by a bool, and calls the next stage once
 * currentWait1 passes the summed durations of the earlier stages. Time spent waiting for the
 * player and walking to the crib is added to later thresholds, shifting those stages back by that
 * much.
 */
using UnityEngine;

public class MothaTutorialEvent : MonoBehaviour
{

    void Start()
    {
        // Clip lengths are read once here and used as stage lengths in every threshold sum, so
        // replacing a clip changes the timing.
        openDoorAnimDuration = GetComponent<Animation>()["Motha_OpenDoor"].length;
        walkAnimDuration = GetComponent<Animation>()["Motha_Walk"].length;
        hukAnimDuration = GetComponent<Animation>()["Motha_Huk"].length;
        pickupDuration = GetComponent<Animation>()["Motha_Pickup"].length;

        moveToCribAnimDuration = GetComponent<Animation>()["Motha_WalkCarryKid"].length;

        putDownKidAnimDuration = GetComponent<Animation>()["Motha_PutDownKid"].length;

        turnAroundAnimDuration = GetComponent<Animation>()["Motha_180"].length;

        Debug.Log("open door: " + openDoorAnimDuration); 
        Debug.Log("walk: " + walkAnimDuration); 
    }

    float currentWait1; 

    public GameObject door; 
    public GameObject player;

    public Transform walkToCribPosition; 
    public Transform outOfDoorPosition; 

    float walkAnimDuration; 
    float openDoorAnimDuration;
    float hukAnimDuration;
    float pickupDuration;
    float moveToCribAnimDuration; 
    float putDownKidAnimDuration; 
    float turnAroundAnimDuration; 
    float walkOutAnimDuration; 

    float waitOutsideRoomDuration = 5.0f;
    /// <summary>
    /// Fixed stage lengths in seconds: 5 s before the door opens, and at most 3 s of walking toward
    /// the player.
    /// </summary>
    float walkTowardsKidDuration = 3.0f;

    [HideInInspector]
    public bool canPickUpKid;

    bool openDoorAnimStarted;
    bool walkTowardsKidAnimStarted;
    float extraTimeSpentDuringHuk; 
    bool hukAnimStarted;
    bool pickUpAnimStarted;
    float extraTimeSpentMovingToCrib;
    public Transform neck; 

    bool moveToCribUpAnimStarted; 
    bool doneMovingToCrib;

    bool putDownKidAnimStarted;
    bool turnAroundAnimStarted;
    bool walkAwayAnimStarted;

    bool atLightSwitch;
    public GameObject loadNextLevel; 

    void Update()
    {
        currentWait1 += Time.deltaTime;

        if (currentWait1 >= waitOutsideRoomDuration)
        {
            // Called every frame from 5 s on; the chain repeats each stage's check every frame
            // instead of storing a current stage.
            OpenDoor();
        }
    }
    void OpenDoor()
    {
        if (!openDoorAnimStarted)
        {
            GetComponent<Animation>().CrossFade("Motha_OpenDoor");
            door.GetComponent<Animation>().Play("door_tutorial_outro");
         
            openDoorAnimStarted = true;
        }

        // Example: with a 2 s door clip, WalkIn starts being called once currentWait1 passes 7 s.
        if (currentWait1 > (waitOutsideRoomDuration + openDoorAnimDuration))
        {
           
            WalkIn();
        }
    }

    public float extraRotation = 5f;
    public float extraDistanceFromMother = 0.1f;

    void WalkIn()
    {

        if (!walkTowardsKidAnimStarted)
        {
            GetComponent<Animation>().CrossFade("Motha_Walk");
            walkTowardsKidAnimStarted = true;
        }

        // The walk ends after 3 s, or earlier when the player is in the pickup trigger;
        // hukAnimStarted keeps later stages running even if the player then leaves the trigger.
        if (currentWait1 > (waitOutsideRoomDuration + openDoorAnimDuration + walkTowardsKidDuration) || canPickUpKid || hukAnimStarted)
        {
            Huk();

        }
        else
        {
            // MoveTowards with Time.deltaTime as the step moves one unit per second; zeroing y
            // keeps the facing rotation upright.
            transform.position = Vector3.MoveTowards(transform.position, player.transform.position, Time.deltaTime);
            Vector3 lookAt = player.transform.position - transform.position;
            lookAt.y = 0;

            transform.rotation = Quaternion.LookRotation(lookAt, Vector3.up);
        }

    }

    void Huk()
    {

        if (!hukAnimStarted)
        {
            GetComponent<Animation>().CrossFade("Motha_Huk");
            hukAnimStarted = true;
        }

        if (currentWait1 > waitOutsideRoomDuration + openDoorAnimDuration + walkTowardsKidDuration + hukAnimDuration)
        {
            if (canPickUpKid ||pickUpAnimStarted)
            {
                PickUp();

            }
            else
            {
                // Once the bend clip has finished but the player isn't in reach, the waiting time
                // is counted so PickUp and every later threshold move back by the same amount.
                extraTimeSpentDuringHuk += Time.deltaTime;
            }
        }
    }

    void PickUp ()
    {
        if (!pickUpAnimStarted)
        {
            GetComponent<Animation>().CrossFade("Motha_Pickup");
            pickUpAnimStarted = true;

            player.GetComponent<Animation>().CrossFade("Kid_Hangloose");
            // Parenting the player to the trigger object makes it follow the carrying character;
            // its own movement is switched off and mouse look is turned on for the main camera.
            player.transform.parent = GetComponentInChildren<MothaTutorialPickupTrigger>().transform;
            player.GetComponent<KidController>().enabled = false;
            player.GetComponent<CharacterMotor>().enabled = false;
            Camera.main.GetComponent<MouseLook>().enabled = true;

            // The player is turned to face away from this character (180° about up) and tilted by
            // extraRotation degrees about the back axis. It is then tweened over 0.5 s to 0.62
            // units below the trigger, offset extraDistanceFromMother along this character's
            // forward direction.
            Quaternion rotationToFaceAway = transform.rotation * Quaternion.AngleAxis(180, Vector3.up) * Quaternion.AngleAxis(extraRotation, Vector3.back);
            Vector3 positionOffSet = transform.rotation * new Vector3(0, 0, extraDistanceFromMother);

            iTween.MoveTo(player, player.transform.parent.position + new Vector3(0, -0.62f, -0) + positionOffSet, 0.5f);
            iTween.RotateTo(player, rotationToFaceAway.eulerAngles, 0.5f);
        }

        if (currentWait1 > waitOutsideRoomDuration + openDoorAnimDuration + walkTowardsKidDuration + hukAnimDuration + extraTimeSpentDuringHuk + pickupDuration)
        {
            MoveToCrib();
        }
    }

    void MoveToCrib()
    {

        if (!moveToCribUpAnimStarted)
        {
            GetComponent<Animation>().Play("Motha_WalkCarryKid");
            // The expression clip is limited to the neck bone and its children, so it blends in at
            // weight 0.9 over the carry walk without moving the body.
            GetComponent<Animation>()["Motha_Expression_cutie"].AddMixingTransform(neck);
            GetComponent<Animation>().Blend("Motha_Expression_cutie", 0.9f);

            moveToCribUpAnimStarted = true;
        }

        // Once the crib is reached only PutKidDown runs, leaving position and rotation alone.
        if (doneMovingToCrib)
        {
            PutKidDown();
           return;
        }


        Vector3 newPosition = Vector3.MoveTowards(transform.position, walkToCribPosition.position, Time.deltaTime);

        if (newPosition == Vector3.zero)
        {
            PutKidDown();
            doneMovingToCrib = true;
            return;
        }


        transform.position = newPosition;

        Vector3 lookAt = walkToCribPosition.position - transform.position;
        lookAt.y = 0;

        // Reaching the crib's horizontal position ends the walk here, which also keeps
        // LookRotation from getting a zero direction.
        if (lookAt == Vector3.zero)
        {
            PutKidDown();
            doneMovingToCrib = true;
            return;
        }

        transform.rotation = Quaternion.LookRotation(lookAt, Vector3.up);
        // Walking time is added to the PutKidDown and later thresholds on top of the carry clip
        // length.
        extraTimeSpentMovingToCrib += Time.deltaTime;
    }


    void PutKidDown()
    {
        if (!putDownKidAnimStarted)
        {
            GetComponent<Animation>().CrossFade("Motha_PutDownKid");
            putDownKidAnimStarted = true;
        }

        if (currentWait1 > waitOutsideRoomDuration + openDoorAnimDuration + walkTowardsKidDuration + hukAnimDuration + pickupDuration + extraTimeSpentDuringHuk + moveToCribAnimDuration + extraTimeSpentMovingToCrib + putDownKidAnimDuration  )
        {
            TurnAround();
        }
    }

    void TurnAround()
    {
        if (!turnAroundAnimStarted)
        {
            GetComponent<Animation>().CrossFade("Motha_180");
            turnAroundAnimStarted = true;
            // Unparenting leaves the player where it was put down, no longer carried.
            player.transform.parent = null;
        }

        if (currentWait1 > waitOutsideRoomDuration + openDoorAnimDuration + walkTowardsKidDuration + hukAnimDuration + pickupDuration + extraTimeSpentDuringHuk + moveToCribAnimDuration + extraTimeSpentMovingToCrib + putDownKidAnimDuration + turnAroundAnimDuration)
        {
            WalkAway();
        }
    }

    void WalkAway()
    {
        if (!walkAwayAnimStarted)
        {
            GetComponent<Animation>().CrossFade("Motha_Walk");
            walkAwayAnimStarted = true;
            loadNextLevel.SetActive(true);
        }

        // Moves one unit per second toward outOfDoorPosition every frame from here on; no stage
        // follows.
        Vector3 newPosition = Vector3.MoveTowards(transform.position, outOfDoorPosition.transform.position, Time.deltaTime);

         
        float timeToMoveToCrib = waitOutsideRoomDuration + openDoorAnimDuration + walkTowardsKidDuration + hukAnimDuration + pickupDuration + extraTimeSpentDuringHuk + moveToCribAnimDuration + extraTimeSpentMovingToCrib + putDownKidAnimDuration + turnAroundAnimDuration;


        if (!atLightSwitch && currentWait1 > (timeToMoveToCrib + 6.4f))
        {
            atLightSwitch = true;
        }
        if (newPosition == Vector3.zero)
        {
            
        }


        transform.position = newPosition;

        Vector3 lookAt = outOfDoorPosition.transform.position - transform.position;
        lookAt.y = 0;

        transform.rotation = Quaternion.LookRotation(lookAt, Vector3.up);
    }
}
