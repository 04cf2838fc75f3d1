/*
 * Sets the localization level and hint key in Awake, before any Start runs.
 */
using UnityEngine;

public class Level01Master : MonoBehaviour {

    void Awake()
    {
        LocalizationManager.SetLevel("Level01");

        LocalizationManager.SetHint("Hint");
    }
}
