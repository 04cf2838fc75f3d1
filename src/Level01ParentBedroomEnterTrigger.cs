using UnityEngine;

/// <summary>
/// On the player's first entry, plays the parent-room duvet move if an event is assigned.
/// </summary>
public class Level01ParentBedroomEnterTrigger : EventBase {
    [SerializeField]
    Level01MainEventParentRoom bedroomMainEvent;

    protected override void PlayerEnteredTriggerOnce() {
        if (bedroomMainEvent == null)
            return;

        bedroomMainEvent.ActivateBedDuvet();
    }
}
