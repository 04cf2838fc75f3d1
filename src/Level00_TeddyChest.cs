/*
 * Runs the tutorial with the teddy bear as one long chain of coroutines. Update watches for the
 * gift target to become active and then for the chest lid to be opened. Each of these starts a
 * coroutine once: CheckedGift first, then FoundTeddy. FoundTeddy then runs each scene step in
 * turn, each waiting for the one before: climbing out, hide and seek, music box, book, train and
 * pick-up. Update also polls clicks for the hidden toy and the music box, driven by flags that
 * those coroutines set and then wait on.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.AI;

public class Level00_TeddyChest : EventBase
{
    [SerializeField]
    private TutorialLocalizationStrings voice;

    /// <summary>
    /// Each frame Update makes this object a child of this transform, and the tutorial starts once
    /// this transform's object becomes active in the hierarchy.
    /// </summary>
    [SerializeField]
    private Transform copyTransformTarget;
    [SerializeField]
    private DoorBehaviour chestLid;
    [SerializeField]
    private Level00_ScaryCloset scaryClosetEvent;
    [SerializeField]
    private SkinnedMeshRenderer teddyMeshOnKid;
    [SerializeField]
    private Rigidbody teddyRB;
    [SerializeField]
    private AgentMecanimTeddy teddymecanim;
    [SerializeField]
    private NavMeshAgent teddynav;
    [SerializeField]
    private AgentLocomotion teddyLocomotion;
    [SerializeField]
    private LevelHub_TeddyFollow teddyfollow;
    [SerializeField]
    private Transform teddysArm;
    [SerializeField]
    private Transform teddyClimbPosition;
    [SerializeField]
    private Transform hideStartPos;
    [SerializeField]
    private Transform hideObjectPos;
    [SerializeField]
    private Transform hideObjectWaypoint;
    [SerializeField]
    private GameObject hiddenObject;
    [SerializeField]
    private Transform waypointOutsideChest;
    [SerializeField]
    private Transform waypointBook;
    [SerializeField]
    private Transform waypointTrain;
    [SerializeField]
    private Transform waypointMusicbox;
    [SerializeField]
    private GameObject bowlingPinVoiceTrigger;
    [SerializeField]
    private GameObject teddyLaughFromChestTrigger;
    [SerializeField]
    private Level00_ToyTrain toyTrainEvent;
    [SerializeField]
    private GameObject interactionHint;
    [SerializeField]
    private GameObject teddysBook;
    [SerializeField]
    private GameObject musicBox;
    [SerializeField]
    private GameObject trainLookat;

    [SerializeField]
    private PlayerAudioSource chestUnlock;
    [SerializeField]
    private PlayerAudioSource audioHint;
    [SerializeField]
    private PlayerAudioSource audioHintAmb;
    [SerializeField]
    private PlayerAudioSource audioMusicbox;
    [SerializeField]
    private PlayerAudioSource audioMajor;
    [SerializeField]
    private PlayerAudioSource audioMinor;

    [SerializeField]
    private AmbiencePlayer ambTeddy;
    [SerializeField]
    private AmbiencePlayer ambRoom;

    /// <summary>
    /// Set by CheckedGift and FoundTeddy before their first yield, so Update starts each of those
    /// coroutines only once, and never starts FoundTeddy before CheckedGift has run.
    /// </summary>
    public bool giftChecked = false;
    public bool foundTeddy = false;
    [SerializeField]
    private float timeBeforeClimbingOutOfChest = 1f;
    [SerializeField]
    private float timeBeforeMovingToBook = 1f;
    [SerializeField]
    private GameObject drawerHintText;

    /// <summary>
    /// Lid rotation captured in Start, before the lid can move, and put back by CheckedGift when
    /// the lid is unlocked.
    /// </summary>
    private Quaternion chestLidClosedRotation;
    private PlayerRaycaster raycaster;
    /// <summary>
    /// Set by MusicBox and cleared by Update once the music box is clicked; MusicBox spins until it
    /// is cleared.
    /// </summary>
    private bool waitForMusicBoxClick = false;
    /// <summary>
    /// Counts seconds without a music box click; every time it passes 30 the reminder is shown
    /// again and it restarts from zero.
    /// </summary>
    private float musicBoxNotificationTimer = 0;
    private MotherHeadLook teddyHeadLook;
    /// <summary>
    /// Set by WarmerAndCoolder and cleared by Update when the hidden toy is clicked, which ends the
    /// hot and cold loop.
    /// </summary>
    private bool waitForHiddenToyClick = false;
    private Transform kid;
    /// <summary>
    /// Full capsule height, saved by CheckedGift before it halves the collider for the sitting pose
    /// in the chest, and put back by FoundTeddy.
    /// </summary>
    private float colliderheight;


    /// <summary>
    /// Holds the text keys for each line the teddy says, set in the inspector and passed to
    /// ScreenTextManager for subtitles and voice.
    /// </summary>
    [System.Serializable]
    private class TutorialLocalizationStrings
    {
        public string teddyYouFoundMe;
        public string teddyWillYouBeMyFriend;
        public string teddyYouDontTalkMuch;

        public string teddyLetsPlay;
        public string teddyStandHere;
        public string teddyHideSomething;
        public string teddyOpenYourEyes;
        public string teddyYouFoundHiddenObject;

        public string teddyFindsMusicBox;
        public string teddyMusicBoxReminder;
        public string teddyNiceMusic;

        public string teddyFindsBook;
        public string teddyPoemPart1;
        public string teddyPoemPart2;
        public string teddyPoemPart3;
        public string teddyPoemPart4;
        public string teddyGiggle;

        public string teddySeesTrain;
        public string teddyDoesTrainRun;
        public string teddyRoundAndRound;

        public string teddyPickMeUp;

        public string teddyWeNeedSomeplaceDark;
        public string teddyHowAboutYourCloset;

        public const string poemRabbitBunnyOutWalking = "VA_00_Teddy_Extra_06";
        public const string poemBunnyRabbitOutWalking = "VA_00_Teddy_Extra_07";
        public const string poemRabbitBunnyClimbedIntoWell = "VA_00_Teddy_Extra_08";
        public const string poemWhenTheyCameAcrossAnOldWell = "VA_00_Teddy_Extra_09";
        public const string poemImThirstySaidRabbitSheJumped = "VA_00_Teddy_Extra_10";
        public const string poemBunnyQuicklyFollowedTumbledDown = "VA_00_Teddy_Extra_11";
        public const string poemTwoSatDryAndPuzzledEmptyDueToDrought = "VA_00_Teddy_Extra_12";
        public const string poemTwoSatPuzzledDroughtAndWellWasEmpty = "VA_00_Teddy_Extra_13";
        public const string poemNowWhatSaidBunnyWereStuck = "VA_00_Teddy_Extra_14";
        public const string poemRabbitBunnyClimbedIntoWell2 = "VA_00_Teddy_Extra_15";
        public const string poemComeOnImThirstySaidRabbitAndJumped = "VA_00_Teddy_Extra_16";
        public const string poemTheySatDryAndPuzzledWellWasCaughtByDrought = "VA_00_Teddy_Extra_17";
        public const string poemWhatNowWereStuckAndCantGetOut = "VA_00_Teddy_Extra_18";
        public const string poemBunnyRabbitWasOutWalkingItsSoWarmINeedADrink = "VA_00_Teddy_Extra_19";
        public const string poemLookItsAWellTheTwoHoppedOverLookIntoDarkness = "VA_00_Teddy_Extra_20";
        public const string poemCanYouSeeAnythingItsTooDarkForMe = "VA_00_Teddy_Extra_21";
        public const string poemMmImSoThirsdayWeHaveToClimb = "VA_00_Teddy_Extra_22";
    }

    /// <summary>
    /// Text keys for the hot and cold hints in WarmerAndCoolder; the switch statements there choose
    /// among them by index.
    /// </summary>
    private static class VoiceLines
    {
        public static string _warmer = "VA_00_Teddy_14d";
        public static string _evenWarmer = "VA_00_Teddy_14e";
        public static string _gettingWarmer = "VA_00_Teddy_14f";
        public static string _prettyWarm = "VA_00_Teddy_14j";
        public static string _superWarm = "VA_00_Teddy_14k";

        public static string _burning = "VA_00_Teddy_14l";

        public static string _colder = "VA_00_Teddy_14b";
        public static string _gettingColder = "VA_00_Teddy_14g";
        public static string _againCold = "VA_00_Teddy_14c";
        public static string _nehStillCold = "VA_00_Teddy_14i";
        public static string _quiteCold = "VA_00_Teddy_14h";

        public static string _iceCold = "VA_00_Teddy_14a";

        public static string _superWarmVariant = "VA_00_Teddy_Extra_01";

        public static string _gettingReallyHot = "VA_00_Teddy_Extra_02";

        public static string _reallyWarmNow = "VA_00_Teddy_Extra_03";
        public static string _noItGettingColder = "VA_00_Teddy_Extra_04";

        public static string _colderVariant = "VA_00_Teddy_Extra_05";
    }

    private float prevDistance;
    private float direction;
    private float coolDownTime;
    private int curVODistance;
    private int prevVODistance = -1;

    private float zoneSize = 1.2f;


    /// <summary>
    /// Puts the scene into its waiting state: the teddy is hidden and cannot move or be picked up,
    /// and the closet event stays off until PickUpTeddy turns it on.
    /// </summary>
    private void Start()
    {
        kid = AssetManager.Player.transform;
        raycaster = AssetManager.Player.GetComponent<PlayerRaycaster>();
        scaryClosetEvent.gameObject.SetActive(false);
        teddynav.enabled = false;
        teddyLocomotion.enabled = false;
        teddyfollow.canPickUpDownTeddy = false;
        teddyfollow.teddyBackMesh.enabled = false;
        teddyRB.gameObject.SetActive(false);
        // Read here while the lid is still closed, so CheckedGift can snap the lid back to this
        // pose later.
        chestLidClosedRotation = chestLid.transform.rotation;
        teddyLaughFromChestTrigger.SetActive(false);
        teddyHeadLook = teddyRB.GetComponent<MotherHeadLook>();
    }

    /// <summary>
    /// Polls each frame. The first two branches move the story forward by lid state, and the two
    /// flag checks turn clicks into the events the running coroutines wait for.
    /// </summary>
    private void Update()
    {
        // The parent is set again every frame, not once, so the object keeps following
        // copyTransformTarget.
        transform.parent = copyTransformTarget;
        if(!giftChecked)
        {
            if (copyTransformTarget.gameObject.activeInHierarchy)
            {
                // CheckedGift sets giftChecked before its first yield, and StartCoroutine runs
                // that part at once, so this branch fires a single time.
                StartCoroutine(CheckedGift());
            }
        }
        else if(!foundTeddy)
        {
            // eulerAngles.x lies in 0 to 360, so above 300 means the lid is tilted more than 60
            // degrees the negative way about x, which is read as the chest being open.
            if(chestLid.transform.rotation.eulerAngles.x > 300f)
            {
                StartCoroutine("FoundTeddy");
            }
        }

        if(waitForHiddenToyClick)
        {
            if(raycaster.TryClickObject(hiddenObject.GetComponent<Rigidbody>()))
            {
                waitForHiddenToyClick = false;
                // Releases the toy to physics. HiddenObject made it kinematic so it would stay
                // where it was placed until found.
                hiddenObject.GetComponent<Rigidbody>().isKinematic = false;
            }
        }

        if (waitForMusicBoxClick)
        {
            if(raycaster.TryClickObject(musicBox.GetComponent<Rigidbody>()))
            {
                audioMusicbox.PlayAll();
                musicBox.GetComponent<Animation>().Play();
                // The music box animation is stopped by a delayed callback after 10, so it does
                // not loop on forever.
                DelayedExecution.AddDelayedCallback(10, musicBox.GetComponent<Animation>().Stop);
                waitForMusicBoxClick = false;
            }
            else
            {
                musicBoxNotificationTimer += Time.deltaTime;

                if (musicBoxNotificationTimer > 30)
                {
                    ScreenTextManager.PostToScreen(voice.teddyMusicBoxReminder, teddyRB.transform);
                    musicBoxNotificationTimer = 0;
                }
            }
        }
    }

    /// <summary>
    /// Unlocks the chest and sets the teddy inside it in a sitting pose. It does all its work
    /// before its single yield, so in practice it runs as one call.
    /// </summary>
    private IEnumerator CheckedGift()
    {
        giftChecked = true;

        audioMinor.PlayAll();
        chestUnlock.PlayAll();
        chestUnlock.FadeDownAll(8f, 0f, true);
        chestLid.IsLockedWithKey = false;
        // The lid is snapped shut and then made non-kinematic, so the player has to push it open
        // with physics; Update watches for that.
        chestLid.transform.rotation = chestLidClosedRotation;
        chestLid.GetComponent<Rigidbody>().isKinematic = false;
        teddyRB.gameObject.SetActive(true);
        colliderheight = teddyRB.GetComponent<CapsuleCollider>().height;
        // Halves the collider while the teddy sits. colliderheight keeps the full value so
        // FoundTeddy can restore it.
        teddyRB.GetComponent<CapsuleCollider>().height = colliderheight / 2;
        StartCoroutine(teddymecanim.PlayAnimation("Teddy_SitDown", 0.02f));
        teddyLaughFromChestTrigger.SetActive(true);
		// A hint sound plays 6.5 after unlocking, even if the player has already opened the lid by
		// then.
		DelayedExecution.AddDelayedCallback (6.5f, () => {
			audioHint.PlayAll ();
		});

        yield return null;
    }

    /// <summary>
    /// Sets foundTeddy before any yield, so Update cannot start a second copy. Each step below is
    /// awaited, so the scenes play strictly one after another; an endless wait in any step stops
    /// all later ones.
    /// </summary>
    private IEnumerator FoundTeddy()
    {
        LocalizationManager.SetLevel("Level00");
        foundTeddy = true;
        // Restores the full height saved by CheckedGift. This relies on CheckedGift having run
        // first, which the else-if in Update ensures.
        teddyRB.GetComponent<CapsuleCollider>().height = colliderheight;
        ambTeddy.Activate();

        yield return StartCoroutine(teddymecanim.PlayAnimation("Teddy_StandUp", 0.02f));

        StartCoroutine(teddymecanim.PlayAnimation("Teddy_GenericTalkEager", 0.02f));
        audioMajor.NewRandomizedClipAndPlay();
        ambRoom.Deactivate();
        ScreenTextManager.PostToScreen(voice.teddyYouFoundMe, teddyRB.transform);

        yield return StartCoroutine(LeaveChest());
        yield return StartCoroutine(StandHere());
        yield return StartCoroutine(Hide());
        yield return StartCoroutine(Seek());
        yield return StartCoroutine(MusicBox());
        yield return StartCoroutine(ExploreRoom());
        yield return StartCoroutine(FindBook());
        yield return StartCoroutine(ReadBook());
        yield return StartCoroutine(PlayWithTrain());
        yield return StartCoroutine(PickUpTeddy());
    }

    /// <summary>
    /// Plays the climb-out animation and moves the teddy's rigidbody to where the animation ends.
    /// It then gives the intro lines and briefly follows the player.
    /// </summary>
    private IEnumerator LeaveChest()
    {
        yield return new WaitForSeconds(timeBeforeClimbingOutOfChest);

        Animator animator = teddymecanim.GetComponent<Animator>();
        teddyLocomotion.enabled = true;
        animator.Play("Teddy_ClimbOutChestAnim");
        // Head look is turned off during the climb and turned back on toward the camera once the
        // teddy is out.
        teddyHeadLook.target = null;

        // Animator.Play only takes effect on a later frame, so this first waits until the state is
        // really active; otherwise the next loop could see the old state and exit at once.
        while (!animator.GetCurrentAnimatorStateInfo(0).IsName("Teddy_ClimbOutChestAnim"))
        {
            yield return null;
        }

        // Waits until 90 percent of the clip has played. It also stops early if the animator
        // leaves the state, so a transition cannot trap the loop.
        while (animator.GetCurrentAnimatorStateInfo(0).IsName("Teddy_ClimbOutChestAnim") &&
            animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 0.9f)
        {
            yield return null;
        }

        // Snaps the body to the animator's root position so the teddy stays outside the chest,
        // instead of where its body was when the climb began.
        teddyRB.transform.position = animator.rootPosition;

        yield return new WaitForSeconds(0.2f);
        teddyHeadLook.target = AssetManager.MainCamera.transform;
        ScreenTextManager.PostToScreen(voice.teddyWillYouBeMyFriend, teddyRB.transform);
        yield return StartCoroutine(teddymecanim.PlayAnimation("Teddy_V_MyName", 0f));

        teddynav.enabled = true;
        teddyLocomotion.enabled = true;
        teddyfollow.StartFollowPlayer();
        yield return StartCoroutine(ScreenTextManager.WaitForScreenTextToFinish(voice.teddyWillYouBeMyFriend, PostToScreenType.Subtitle));
        yield return new WaitForSeconds(3);

        ScreenTextManager.PostToScreen(voice.teddyYouDontTalkMuch, teddyRB.transform);
        yield return StartCoroutine(teddymecanim.PlayAnimation("Teddy_V_NotMuchTalker", 0.02f));
        yield return new WaitForSeconds(1);
        teddyfollow.StopFollowPlayer();
    }

    /// <summary>
    /// Walks the teddy to hideStartPos and turns it toward the player, then waits until the player
    /// stands close to that point. The DistanceSquared value must be at most 1; there is no
    /// timeout.
    /// </summary>
    private IEnumerator StandHere()
    {
        drawerHintText.SetActive(false);
        if (Debug.isDebugBuild)
        {
            Debug.Log("Starting Hide Elephant Event");
        }

        teddyfollow.StopFollowPlayer();
        teddyHeadLook.target = null;

        ScreenTextManager.PostToScreen(voice.teddyLetsPlay, teddyRB.transform);
        // The hide line is posted as a subtitle with no transform, while the lets-play line is
        // attached to the teddy.
        ScreenTextManager.PostToScreen(voice.teddyHideSomething, false, 0f, PostToScreenType.Subtitle);
        yield return StartCoroutine(teddymecanim.PlayAnimation("Teddy_GenericTalkEager", 0.02f));

        yield return StartCoroutine(SetPath(hideStartPos.gameObject));
        yield return StartCoroutine(teddymecanim.RotateTowardPos(AssetManager.Player.transform.position));

        // Not awaited, so the subtitle and the cover-your-eyes animation play at the same time.
        StartCoroutine(PostToScreen(voice.teddyStandHere, teddyRB.transform, false));
        yield return StartCoroutine(teddymecanim.PlayAnimation("Teddy_V_CoverYourEyes", 0.02f));

        if (Debug.isDebugBuild)
        {
            Debug.Log("Waiting for Player to get in position for hide event");
        }

        Transform hideStart = hideStartPos.transform;
        Transform playerTransform = AssetManager.Player.transform;

        while (hideStart.position.DistanceSquared(playerTransform.position) > 1)
        {
            yield return null;
        }

        if (Debug.isDebugBuild)
        {
            Debug.Log("Player is in position, waiting for input...");
        }
    }

    /// <summary>
    /// Locks the player in place and waits until the game state becomes IngameMenu. Opening the
    /// menu stands in for covering the eyes; the toy is hidden after it, and control is given back.
    /// </summary>
    public IEnumerator Hide()
    {
        // Stops crawling first and allows a second for that to finish, before player movement is
        // disabled.
        if (CrawlingController.IsCrawling)
        {
            AssetManager.Player.GetComponent<KidController>().Crawling.TryStopCrawling();
            yield return new WaitForSeconds(1);
        }

        yield return new WaitForSeconds(0.5f);

        CustomAnimation.DisablePlayerMovement();
        ScreenTextManager.PostToScreen("Tutorial_Menu", false, 0f, PostToScreenType.Hint);

        bool checkForMenu = false;
        while(!checkForMenu)
        {
            // The loop only checks that the state reaches IngameMenu once. Whether the menu is
            // still open is not checked again before the object is hidden.
            if(GameManager.State == GameManager.SystemState.IngameMenu)
            {
                checkForMenu = true;
            }
            yield return null;
        }

        ScreenTextManager.ClearHint();
        yield return new WaitForSeconds(1);
        HiddenObject();
        CustomAnimation.UnlimitCameraMovement();
        CustomAnimation.EnablePlayerMovement();
        // Camera angle limits are widened to -180 to 180 and -80 to 80 once the hiding is done.
        AssetManager.CameraBehaviour.SetAngleLimits(-180, 180, -80, 80);

        yield return null;
    }

    /// <summary>
    /// Moves the teddy and the toy at once, with no animation, while the player is in the menu. The
    /// toy is made kinematic so it holds the set pose until Update releases it on click.
    /// </summary>
    private void HiddenObject()
    {
        audioHintAmb.PlayAll();
        teddyfollow.teddyRB.transform.position = hideObjectWaypoint.position;
        ScreenTextManager.PostToScreen(voice.teddyOpenYourEyes, true, 0f, PostToScreenType.Subtitle);
        hiddenObject.transform.position = hideObjectPos.transform.position;
        hiddenObject.transform.localEulerAngles = new Vector3(0, -90, 0);
        hiddenObject.GetComponent<Rigidbody>().isKinematic = true;

        teddyfollow.StartFollowPlayer();
    }

    /// <summary>
    /// Runs the hot and cold loop and returns once the toy has been clicked. The teddy then reacts
    /// and the drawer hint is turned back on; StandHere turned it off.
    /// </summary>
    private IEnumerator Seek()
    {
        if (Debug.isDebugBuild)
        {
            Debug.Log("Search for it!");
        }
        teddyHeadLook.target = AssetManager.MainCamera.transform;

        yield return StartCoroutine(WarmerAndCoolder());

        audioHintAmb.FadeDownAll(2f, 0, true);
        StartCoroutine(PostToScreen(voice.teddyYouFoundHiddenObject, teddyRB.transform, false));
        yield return StartCoroutine(teddymecanim.PlayAnimation("Teddy_V_FoundIt", 0.02f));

        audioMinor.NewRandomizedClipAndPlay();
        drawerHintText.SetActive(true);
    }

    /// <summary>
    /// Gives hot or cold hints as the player moves. Hints are only judged after the player has
    /// moved a DistanceSquared over 1 and more than 0.75 s have passed. The move is rated by the
    /// angle between the player's horizontal step and the direction from the start of that step to
    /// the toy. Up to 50 degrees counts as warm; anything wider counts as cold.
    /// </summary>
    private IEnumerator WarmerAndCoolder()
    {
        yield return new WaitForSeconds(3);

        // player.transform is read here and on every check, and the hidden object's position is
        // read each time too, so a moved toy is still tracked.
        Vector3 currentPos = player.transform.position;
        Vector3 prevPos = currentPos;

        string curText = string.Empty;
        float currentTime = 0;
        float targetTime = 0.75f;
        float minDistance = 1;
        float maxAngle = 50;
        int coldIndex = 0;
        int warmIndex = 0;
        waitForHiddenToyClick = true;

        while (waitForHiddenToyClick)
        {
            currentPos = player.transform.position;

            if (prevPos.DistanceSquared(currentPos) > minDistance && currentTime > targetTime)
            {
                currentTime = 0;
                // Angles are measured only in the XZ plane, so height differences do not matter.
                // For example, stepping due east while the toy lies due north of the step's start
                // gives 90 degrees, which is cold.
                float deltaAngle = Vector2.Angle(new Vector2(currentPos.x, currentPos.z) - new Vector2(prevPos.x, prevPos.z), new Vector2(hiddenObject.transform.position.x, hiddenObject.transform.position.z) - new Vector2(prevPos.x, prevPos.z));

                curText = string.Empty;

                float currentDistance = currentPos.DistanceSquared(hiddenObject.transform.position);
                if (deltaAngle < maxAngle)
                {
                    // Being close overrides the cycle: a DistanceSquared under 4 picks the
                    // super-warm line and under 9 picks pretty-warm. Otherwise warmIndex runs 0,
                    // 1, 2 and wraps.
                    if (currentDistance < 4)
                    {
                        warmIndex = 4;
                    }
                    else if (currentDistance < 9)
                    {
                        warmIndex = 3;
                    }

                    switch (warmIndex)
                    {
                        case 0:
                            curText = VoiceLines._warmer;
                            break;
                        case 1:
                            curText = VoiceLines._gettingWarmer;
                            break;
                        case 2:
                            curText = VoiceLines._evenWarmer;
                            break;
                        case 3:
                            curText = VoiceLines._prettyWarm;
                            break;
                        case 4:
                            curText = VoiceLines._superWarm;
                            break;
                    }

                    // After a forced index of 3 or 4, the increment gives 4 or 5, which is more
                    // than 2, so the next warm hint starts the cycle again at 0. Any warm step
                    // also restarts the cold cycle.
                    warmIndex++;
                    coldIndex = 0;
                    if (warmIndex > 2)
                    {
                        warmIndex = 0;
                    }
                }
                else
                {
                    // The coldIndex > 0 check means the first cold hint after a warm one is always
                    // the plain colder line, even far away. Only later cold hints can become
                    // quite-cold (DistanceSquared over 40) or ice-cold (over 50).
                    if (currentDistance > 50 && coldIndex > 0)
                    {
                        coldIndex = 4;
                    }
                    else if (currentDistance > 40 && coldIndex > 0)
                    {
                        coldIndex = 3;
                    }

                    switch (coldIndex)
                    {
                        case 0:
                            curText = VoiceLines._colder;
                            break;
                        case 1:
                            curText = VoiceLines._nehStillCold;
                            break;
                        case 2:
                            curText = VoiceLines._againCold;
                            break;
                        case 3:
                            curText = VoiceLines._quiteCold;
                            break;
                        case 4:
                            curText = VoiceLines._iceCold;
                            break;
                    }

                    warmIndex = 0;
                    // Cold hints cycle 0, 1, 2, 0, ... Setting -1 before the increment wraps 2, 3
                    // and 4 back to 0. Indices 3 and 4 are only picked by the distance checks above.
                    if (coldIndex >= 2)
                    {
                        coldIndex = -1;
                    }
                    coldIndex++;
                }

                if (!string.IsNullOrEmpty(curText))
                {
                    ScreenTextManager.PostToScreen(curText, false, 0f, PostToScreenType.Subtitle);
                    // Holds the loop while the line plays. Then the timer is cleared and the
                    // position read again, so movement made while the teddy spoke is not judged in
                    // the next check.
                    yield return new WaitForSeconds(ScreenTextManager.GetWaitTime(curText, 0));
                    currentTime = 0;
                    currentPos = player.transform.position;
                }

                prevPos = currentPos;
            }

            currentTime += Time.deltaTime;
            yield return null;
        }
    }

    /// <summary>
    /// Follows the player until the teddy is within 2 units of the music box or 6 seconds pass, so
    /// the scene goes on even if the box is never reached. Then the teddy walks to the box and
    /// waits for the click that Update detects.
    /// </summary>
    private IEnumerator MusicBox()
    {
        teddyfollow.StartFollowPlayer();

        float timer = 0;
        while (Vector3.Distance(musicBox.transform.position, teddyRB.transform.position) > 2 && timer < 6)
        {
            timer += Time.deltaTime;
            yield return null;
        }

        if (Debug.isDebugBuild)
        {
            Debug.Log("Found Musicbox");
        }

        teddyfollow.StopFollowPlayer();
        yield return StartCoroutine(teddymecanim.RotateTowardPos(musicBox.transform.position));

        ScreenTextManager.PostToScreen(voice.teddyFindsMusicBox, teddyRB.transform);
        yield return StartCoroutine(teddymecanim.PlayAnimation("Teddy_V_MusicBox", 0.02f));

        yield return StartCoroutine(SetPath(waypointMusicbox.gameObject));
        yield return StartCoroutine(teddymecanim.RotateTowardPos(musicBox.transform.position));

        teddyHeadLook.target = musicBox.transform;

        waitForMusicBoxClick = true;
        while (waitForMusicBoxClick)
        {
            yield return null;
        }
        // Teddy ambience stays off from the click until after the nice-music line, then comes back
        // on.
        ambTeddy.Deactivate();
        teddyHeadLook.target = AssetManager.MainCamera.transform;

        yield return new WaitForSeconds(4);

        StartCoroutine(PostToScreen(voice.teddyNiceMusic, teddyRB.transform, true));
        yield return new WaitForSeconds(3);
        ambTeddy.Activate();

    }

    /// <summary>
    /// Turns on the bowling pin voice trigger and follows the player until the teddy is within 1
    /// unit of the book or 14 seconds pass. Then it walks the teddy to the book; FindBook walks
    /// there again after speaking.
    /// </summary>
    public IEnumerator ExploreRoom()
    {
        bowlingPinVoiceTrigger.SetActive(true);
        teddyfollow.StartFollowPlayer();

        float timer = 0;
        while (Vector3.Distance(teddysBook.transform.position, teddyRB.transform.position) > 1f && timer < 14)
        {
            timer += Time.deltaTime;
            yield return null;
        }

        if (Debug.isDebugBuild)
        {
            Debug.Log("Found Book");
        }

        teddyfollow.StopFollowPlayer();
        yield return new WaitForSeconds(0.4f);

        teddyHeadLook.target = teddysBook.transform;
        yield return new WaitForSeconds(1f);

        yield return StartCoroutine(SetPath(teddysBook.gameObject));
        yield return null;
    }

    /// <summary>
    /// Turns off the bowling pin trigger that ExploreRoom turned on. Waits timeBeforeMovingToBook
    /// plus 0.4 seconds, then announces the book before walking to it.
    /// </summary>
    private IEnumerator FindBook()
    {
        bowlingPinVoiceTrigger.SetActive(false);
        yield return new WaitForSeconds(timeBeforeMovingToBook);
        yield return new WaitForSeconds(0.4f);
        teddyHeadLook.target = teddysBook.transform;
        ScreenTextManager.PostToScreen(voice.teddyFindsBook, teddyRB.transform);
        yield return new WaitForSeconds(1f);
        yield return StartCoroutine(SetPath(teddysBook.gameObject));
    }

    /// <summary>
    /// Attaches the book to the teddy's arm with a fixed local pose and reads the four poem parts,
    /// each waited out. Then it gives the book back to its original parent with physics on.
    /// </summary>
    private IEnumerator ReadBook()
    {
        teddyHeadLook.target = null;
        StartCoroutine(teddymecanim.PlayAnimation("Teddy_Read", 0.02f));

        yield return new WaitForSeconds(1f);
        Transform originalParent = teddysBook.transform.parent;
        // Each frame Update puts this object back under copyTransformTarget. The original parent
        // of the book is kept, so the book can be put back there when the reading ends.
        teddysBook.transform.parent = teddysArm;
        teddysBook.transform.localPosition = new Vector3(0.02363959f, 0.09177938f, 0.0005537359f);
        teddysBook.transform.localEulerAngles = new Vector3(279.3f, 197.0661f, 315.232f);
        yield return new WaitForSeconds(2f);

        yield return ScreenTextManager.PostToScreenAndWait(voice.teddyPoemPart1, teddyRB.transform);
        yield return ScreenTextManager.PostToScreenAndWait(voice.teddyPoemPart2, teddyRB.transform);
        yield return ScreenTextManager.PostToScreenAndWait(voice.teddyPoemPart3, teddyRB.transform);
        yield return ScreenTextManager.PostToScreenAndWait(voice.teddyPoemPart4, teddyRB.transform);

        yield return new WaitForSeconds(2f);
        teddyHeadLook.target = AssetManager.MainCamera.transform;
        StartCoroutine(teddymecanim.PlayAnimation("Teddy_StandUp", 0.02f));
        yield return new WaitForSeconds(3.5f);
        teddysBook.transform.parent = originalParent;
        teddysBook.GetComponent<Rigidbody>().isKinematic = false;
        // The pose is set in local space, so where it lands in the world depends on
        // originalParent. The rigidbody is already non-kinematic when the pose is applied.
        teddysBook.transform.localRotation = Quaternion.Euler(new Vector3(90f, 283.8402f, 0f));
        teddysBook.transform.localPosition = new Vector3(10.1797f, 2.9977f, 11.4893f);
    }

    /// <summary>
    /// The teddy walks to the train and asks about it only if it is not running yet. It then shows
    /// the interaction hint and waits, with no timeout, until toyTrainEvent reports that the train
    /// is running.
    /// </summary>
    private IEnumerator PlayWithTrain()
    {
        yield return StartCoroutine(SetPath(waypointTrain.gameObject));

        teddyHeadLook.target = trainLookat.transform;
        ScreenTextManager.PostToScreen(voice.teddySeesTrain, teddyRB.transform);
        yield return StartCoroutine(ScreenTextManager.WaitForScreenTextToFinish(voice.teddySeesTrain, PostToScreenType.Subtitle));
        teddymecanim.animator.CrossFade("Teddy_GenericTalkEager", 0.3f);
        if(!toyTrainEvent.trainRunning)
        {
            ScreenTextManager.PostToScreen(voice.teddyDoesTrainRun, teddyRB.transform);
            yield return StartCoroutine(ScreenTextManager.WaitForScreenTextToFinish(voice.teddyDoesTrainRun, PostToScreenType.Subtitle));
        }

        StartCoroutine(teddymecanim.PlayAnimation("Teddy_SitDown", 0.02f));
        interactionHint.gameObject.SetActive(true);
        if (Debug.isDebugBuild)
        {
            Debug.Log("Start The Train");
        }

        while (!toyTrainEvent.trainRunning)
        {
            yield return null;
        }

        audioMinor.NewRandomizedClipAndPlay();
        yield return new WaitForSeconds(0.75f);
        ScreenTextManager.PostToScreen(voice.teddyRoundAndRound, teddyRB.transform);
        yield return StartCoroutine(ScreenTextManager.WaitForScreenTextToFinish(voice.teddyRoundAndRound, PostToScreenType.Subtitle));
    }

    /// <summary>
    /// Pick-up is allowed only while waiting for the click on the teddy, and turned off right
    /// after. Then the closet event is turned on and the closing lines lead the player there.
    /// </summary>
    private IEnumerator PickUpTeddy()
    {
        StartCoroutine(teddymecanim.PlayAnimation("Teddy_StandUp", 0.02f));
        teddyHeadLook.target = AssetManager.MainCamera.transform;
        teddyfollow.StartFollowPlayer();

        ScreenTextManager.PostToScreen(voice.teddyPickMeUp, teddyRB.transform);
        yield return StartCoroutine(teddymecanim.PlayAnimation("Teddy_V_PickMeUp", 0.02f));
        teddyfollow.canPickUpDownTeddy = true;
        while(!raycaster.TryClickObject(teddyRB))
        {
            yield return null;
        }

        teddyfollow.canPickUpDownTeddy = false;
        yield return new WaitForSeconds(1f);
        scaryClosetEvent.gameObject.SetActive(true);
        // These two lines are attached to the camera transform, not the teddy.
        ScreenTextManager.PostToScreen(voice.teddyWeNeedSomeplaceDark, AssetManager.MainCamera.transform);
        yield return StartCoroutine(ScreenTextManager.WaitForScreenTextToFinish(voice.teddyWeNeedSomeplaceDark, PostToScreenType.Subtitle));
        ScreenTextManager.PostToScreen(voice.teddyHowAboutYourCloset, AssetManager.MainCamera.transform);
    }

    /// <summary>
    /// Resumes locomotion, gives it the waypoints and yields until AgentDone reports the path is
    /// finished. Every walk in the tutorial uses this, so a path that never finishes stalls the
    /// rest of the chain.
    /// </summary>
    private IEnumerator SetPath(params GameObject[] path)
    {
        teddyLocomotion.Continue();
        teddyLocomotion.SetPath(path);
        while (!teddyLocomotion.AgentDone())
        {
            yield return null;
        }
    }

    /// <summary>
    /// Posts a line and waits until its subtitle is finished. Callers that start this without
    /// yielding let speech run alongside an animation they do wait on.
    /// </summary>
    private IEnumerator PostToScreen(string name, Transform pos, bool overrideAll)
    {
        ScreenTextManager.PostToScreen(name, pos, overrideAll);
        yield return StartCoroutine(ScreenTextManager.WaitForScreenTextToFinish(name, PostToScreenType.Subtitle));
    }
}
