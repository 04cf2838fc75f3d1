/*
 * Each frame asks the player's PlayerRaycaster whether this object's Rigidbody was clicked; on a
 * click it flips the enabled state of every listed behaviour and the active state of every listed
 * game object.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class ClickableButton : MonoBehaviour
{
    private PlayerRaycaster raycaster;

    [SerializeField]
    private MonoBehaviour[] monoBehavioursToToggle;

    [SerializeField]
    private GameObject[] gameObjectsToToggle;

    private void OnEnable()
    {
        // Fetched again on each enable; Update relies on it being set.
        raycaster = AssetManager.Player.GetComponent<PlayerRaycaster>();
    }

    // Update is called once per frame
    void Update()
    {
        var hasClicked = raycaster.TryClickObject(this.GetComponent<Rigidbody>());

        if (hasClicked)
        {
            foreach (var mono in monoBehavioursToToggle)
            {
                mono.enabled = !mono.enabled;
            }

            foreach (var go in gameObjectsToToggle)
            {
                go.SetActive(!go.activeSelf);
            }
        }
    }
}
