/*
 * Gates the elevator on the ovens. Each frame until the button is activated, it asks the player's
 * raycaster whether controlPanelButton was clicked. A click succeeds only when every oven reports
 * IsAtMaxTemp, which is also true for an empty list. Success turns the button green, swaps the pre
 * and post ambience, enables the elevator and stops further polling; a failed click changes
 * nothing, so the player can press again.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public class Level06_OvenMaster : EventBase {
    [SerializeField]            private List<Level06_Oven>      ovens = new List<Level06_Oven>();
    [SerializeField]            private Level06Event08_ElevatorActivationButton elevatorButton;
    [SerializeField]            private AmbiencePlayer          ambPre;
    [SerializeField]            private AmbiencePlayer          ambPost;
    [SerializeField]            private Rigidbody               controlPanelButton;
    private                         bool                        buttonActivated;
    private                         PlayerRaycaster             raycaster;
    
    public                          bool                        AllOvensActivated               { get { return buttonActivated; } }
    private                         bool                        AllOvensAtMaxTemp               { get { return ovens.All(oven => oven.IsAtMaxTemp); } }

    protected override void OnEnable()
    {
        base.OnEnable();
        // raycaster is taken from the player on enable, so Update relies on OnEnable having run
        // first.
        raycaster = player.GetComponent<PlayerRaycaster>();
    }
    
    private void Update()
    {
        if (buttonActivated) return;
        
        if (raycaster.TryClickObject(controlPanelButton))
        {
            ButtonPressed(controlPanelButton);
        }
    }

    private void ButtonPressed(Rigidbody rb)
    {
        if (!AllOvensAtMaxTemp)
        {
            OnFailedButtonActivation();
            return;
        }

        rb.GetComponent<Renderer>().material.color = Color.green;
        buttonActivated = true;
        OnSuccessfulButtonActivation();
    }

    private void OnFailedButtonActivation()
    {
    }

    private void OnSuccessfulButtonActivation()
    {
        ambPre.Deactivate();
        ambPost.Activate();
        elevatorButton.EnableElevator();
    }
}
