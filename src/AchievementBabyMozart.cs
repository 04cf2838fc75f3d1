/*
 * Unlocks the BabyMozart trophy once both the piano and the xylophone have been clicked. Each
 * instance polls the player's raycaster every frame for a click on its own rigidbody. A click
 * stores the instrument's enum name as a key in TrophiesPS4's shared list. Because those keys
 * persist, the two clicks can happen at different times.
 */
using System;
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public class AchievementBabyMozart : MonoBehaviour {
    [SerializeField] private Instrument instrumentType;
    [SerializeField] private Rigidbody instrumentRB;
    private PlayerRaycaster raycaster;

    enum Instrument {
        Piano,
        Xylophone
    }

    void OnEnable() {
        raycaster = AssetManager.Player.GetComponent<PlayerRaycaster>();
    }
	
    void Update () {
        if(raycaster.TryClickObject(instrumentRB))
            InstrumentClicked();
	}

    void InstrumentClicked() {
        // SetString ignores a key that is already stored, so a repeated click adds nothing but
        // still runs the check below.
        TrophiesPS4.SetString(instrumentType.ToString());
        IEnumerable<Instrument> instruments = Enum.GetValues(typeof(Instrument)).Cast<Instrument>();
        bool allObjectsClicked = true;
        // The check covers every Instrument value, Piano and Xylophone. The trophy therefore
        // unlocks on whichever click completes the pair, and UnlockTrophy is called again on any
        // later click.
        foreach(var i in instruments) {
            if(!TrophiesPS4.HasKey(i.ToString()))
                allObjectsClicked = false;
        }
        if(allObjectsClicked) {
            TrophiesPS4.Instance.UnlockTrophy(TrophiesPS4.TrophyIndex.BabyMozart);
        }
    }
}
