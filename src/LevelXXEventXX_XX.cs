/*
 * Event template: an EventBase subclass whose PlayerEnteredTriggerOnce does nothing.
 */
using UnityEngine;

public class LevelXXEventXX_XX: EventBase {

    protected override void PlayerEnteredTriggerOnce( ) {



    }
}
