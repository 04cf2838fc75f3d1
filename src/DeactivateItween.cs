/*
 * Destroys the scene object named by objectName, if one exists, when the player enters this
 * trigger.
 */
using UnityEngine;

public class DeactivateItween : EventBase
{
    private string objectName = "iTween Camera Fade";

    protected override void PlayerEnteredTriggerOnce()
    {
        GameObject itween = GameObject.Find(objectName);

        if (itween == null)
        {
            return;
        }

        Destroy(itween);
    }
}
