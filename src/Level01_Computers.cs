/*
 * Keeps one copy of this object across a level reload so that its child computers only appear
 * after the reload. On the first enable it disables the name and master components, hides every
 * child and marks itself DontDestroyOnLoad. Entering its trigger reloads the current level. When
 * Find.InScene then reports two instances, the newly enabled copy shows its own children and
 * re-enables both components instead of hiding them.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Level01_Computers: EventBase {
    [SerializeField] private LevelCCArea1_Name nameComponent;
    [SerializeField] private LevelCCMaster master;
    IEnumerable<GameObject> computers;

    protected override void OnEnable( ) {
        //Find object of class
        base.OnEnable();

        // With two instances this copy returns early, so it never calls DontDestroyOnLoad and
        // never hides its children.
        if (Find.InScene<Level01_Computers>().Length == 2) {
            // GetComponentsInChildren includes this object's own Transform, so the root is
            // filtered out. The LINQ query is lazy and runs again each time it is enumerated.
            computers = transform.GetComponentsInChildren<Transform>().Where(t => t != transform).Select(t => t.gameObject);
            ShowComputers();
            return;
        }

        nameComponent.enabled = false;
        master.enabled = false;

        //bypass
        DontDestroyOnLoad(gameObject);

        //get all children
        computers = transform.GetComponentsInChildren<Transform>().Where(t => t != transform).Select(t => t.gameObject);

        foreach (GameObject child in computers) {
            child.SetActive(false);
        }
    }

    protected override void PlayerEnteredTriggerOnce( ) {
        // Reloads the current scene. The copy marked DontDestroyOnLoad survives the reload, which
        // makes the count two on the next enable.
        Application.LoadLevel(Application.loadedLevel);
    }

    void ShowComputers( ) {
        foreach (GameObject child in computers) {
            child.SetActive(true);
        }
        nameComponent.enabled = true;
        master.enabled = true;
    }
}
