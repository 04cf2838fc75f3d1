/*
 * While the player stands in the trigger, each frame checks whether they click the music box's
 * rigidbody. The first such click unlocks a trophy, activates the ambience player and switches on
 * triggerMusicBoxOff.
 */
using UnityEngine;

public class Level04_DarkMusicBox : EventBase
{
    [SerializeField]
    private Rigidbody darkMusicBox;

    [SerializeField]
    private AmbiencePlayer audioDarkMusicbox;

    [SerializeField]
    private GameObject triggerMusicBoxOff;

    private bool waitForClick;

    /// <summary>
    /// Never reset, so the event fires at most once while this component exists, even if the player
    /// leaves and comes back.
    /// </summary>
    private bool clicked;

    private PlayerRaycaster raycaster;

    protected override void OnEnable()
    {
        base.OnEnable();
        raycaster = AssetManager.Player.GetComponent<PlayerRaycaster>();
    }

    private void Update()
    {
        if (waitForClick && !clicked && raycaster.TryClickObject(darkMusicBox.GetComponent<Rigidbody>()))
        {
            waitForClick = false;
            clicked = true;
            ActivateEvent();
        }
    }

    protected override void PlayerEnteredTrigger()
    {
        base.PlayerEnteredTrigger();
        // Clicking only counts while inside. Leaving the trigger clears this flag again.
        waitForClick = true;
    }

    protected override void PlayerExitedTrigger()
    {
        base.PlayerExitedTrigger();
        waitForClick = false;
    }

    private void ActivateEvent()
    {
        PersistentSingleton<TrophiesPS4>.Instance.UnlockTrophy(TrophiesPS4.TrophyIndex.BadLullaby);
        audioDarkMusicbox.Activate();
        triggerMusicBoxOff.SetActive(true);
    }
}
