using UnityEngine;

public class Level04_SpawnHeap : EventBase
{
    [SerializeField]
    private ClickableInventoryItem yellowStarKey = null;
    [SerializeField]
    private GameObject heap = null;

    /// <summary>
    /// Disabled until the key is picked up, so the trigger does nothing before then.
    /// </summary>
    protected override void OnEnable()
    {
        base.OnEnable();

        yellowStarKey.OnItemPickup += YellowStartKeyPickedUp;
        enabled = false;
    }

    private void YellowStartKeyPickedUp(ClickableInventoryItem item)
    {
        enabled = true;
    }

    protected override void PlayerEnteredTriggerOnce()
    {
        heap.SetActive(true);
    }
}
