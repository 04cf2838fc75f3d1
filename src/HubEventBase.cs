/*
 * Scripted teddy-and-button step for hub levels, run as a coroutine that subclasses start. It
 * turns the teddy toward its button, resets both buttons, sets them to stay pressed and plays the
 * hold-press animation. It presses the teddy button after a delay, then waits every frame until
 * the player's button is pressed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.AI;

public class HubEventBase : EventBase
{
	protected IEnumerator TeddyPressButtonWaitForPlayer(AgentMecanim agentMecanim, LevelHub_TeddyPaths teddypath, LevelHub_DoorButtons buttons)
	{
		yield return StartCoroutine(agentMecanim.RotateTowardPos(teddypath.teddyButton.transform.position));

		float waitStart = Time.time;
		float waitTime = 15f;
		int timesReminded = 0;
        // Both buttons are cleared first so a press left over from an earlier step cannot end the
        // wait below at once.
        buttons.playerButton.UnPress();
        buttons.playerButton.Reset();
        buttons.teddyButton.Reset();
        agentMecanim.animator.CrossFade("Teddy_HubButtonHoldPress", 0.05f);
        buttons.AllowFinalActivation = true;
        buttons.playerButton.StayPressed = true;
        buttons.teddyButton.StayPressed = true;
        
        // Fires 1.33 s after the crossfade starts, so the teddy button goes down partway into the
        // hold-press animation rather than on its first frame.
        DelayedExecution.AddDelayedCallback(1.33f, delegate
        {
            buttons.PressTeddyButton(true);
            
        });

        Debug.Log("Waiting for player button press");

		while ( ! buttons.playerButton.Pressed )
		{
			yield return null;
		}
        Debug.Log("Player button was pressed");
        // The half-second pause keeps the hold pose briefly after the player presses, before the
        // Continue trigger is set.
        yield return new WaitForSeconds(0.5f);
        agentMecanim.animator.SetTrigger("Continue");
        Debug.Log("Button pressing complete, continuing...");
    }

}
