/*
 * Tracks six collectible owls from pickup to their placement in a seesaw basket. It shifts the
 * seesaw's center of mass as each owl is placed, and unlocks the seesaw once all six are in.
 * Pickups arrive through each owl's ClickableInventoryItem event and mark that owl InInventory.
 * Update watches for a click on the basket while the owl item is selected, then moves every
 * carried owl into the basket at once. Save and restore use the Owls object, but only each owl's
 * state is copied back. OnEnable must run before RestoreSerializedState, because restore indexes
 * into the list that OnEnable builds.
 */
using System;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Level02Event_Seesaw : EventBase {
    /// <summary>
    /// An owl moves from NotPickedUp to InInventory on pickup, then to InBasket when placed.
    /// </summary>
    public enum OwlState {
        NotPickedUp,
        InInventory,
        InBasket
    }

    /// <summary>
    /// The scene references are JsonIgnore, so a saved Owl carries only its state.
    /// </summary>
    [Serializable]
    public class Owl {
        [JsonIgnore]
        public ClickableInventoryItem clickableItem;
        [JsonIgnore]
        public GameObject objectInBasket;
        [HideInInspector]
        public OwlState state;
    }

    /// <summary>
    /// allOwls is JsonIgnore, so it is empty after construction or deserialization until
    /// RegenerateOwlList fills it. Its fixed order is what lets restore match owls by index.
    /// </summary>
    [Serializable]
    public class Owls {
        public Owl tunnelCarouselOwl = new Owl();
        public Owl sandBoxOwl = new Owl();
        public Owl shedOwl = new Owl();
        public Owl playgroundCarouselOwl = new Owl();
        public Owl treeChestOwl = new Owl();
        public Owl mazeOwl = new Owl();

        [HideInInspector]
        [JsonIgnore]
        public List<Owl> allOwls = new List<Owl>();

        /// <summary>
        /// Clearing first means that calling this again rebuilds the list rather than adding six
        /// more entries.
        /// </summary>
        public void RegenerateOwlList() {
            allOwls.Clear();
            allOwls.AddRange(
                new[] {
                        tunnelCarouselOwl,
                        sandBoxOwl,
                        shedOwl,
                        playgroundCarouselOwl,
                        treeChestOwl,
                        mazeOwl
                    }
                );
        }
    }

    [SerializeField]
    private Owls owls = new Owls();
    /// <summary>
    /// All six owls share this one inventory type. The inventory cannot tell them apart, so each
    /// owl's progress is tracked only through its state.
    /// </summary>
    const InventoryItem OwlItem = InventoryItem.Level2Owl;
    [SerializeField]
    private Vector3 centerOfMassTarget = new Vector3(1.5f, 0, 0);

    [SerializeField]
    private Rigidbody seesawRB;
    [SerializeField]
    private Collider[] seesawBasket;
    [SerializeField]
    private ChangeCenterOfMass initialCenterOfMass;

    [SerializeField]
    private GameObject blocker;

    [SerializeField]
    private PlayerAudioSource audioEventClear;
    private PlayerRaycaster raycaster;
    [SerializeField]
    private PlayerAudioSource placeOwl;
    [SerializeField]
    private Level02Event_Seesaw_Counterweight counterWeight;

    public event Action OwlsPutInBasket;

    protected override void OnEnable() {
        base.OnEnable();
        LocalizationManager.SetHint("Hint");
        LocalizationManager.SetLevel("Level02");
        raycaster = player.GetComponent<PlayerRaycaster>();
        owls.RegenerateOwlList();
        // Each owl's basket copy starts hidden and is shown only by AddItemToBasket.
        foreach (Owl owl in owls.allOwls) {

            owl.clickableItem.OnItemPickup += OnItemPickup;
            owl.objectInBasket.SetActive(false);
        }
    }

    private void OnItemPickup(ClickableInventoryItem item) {
        GameAnalyticsEvent.PickupObject(item.name);
        // An item that matches no owl is still sent to analytics but changes no state.
        Owl correspondingOwl = owls.allOwls.FirstOrDefault(o => o.clickableItem == item);
        if (correspondingOwl != null) {
            correspondingOwl.state = OwlState.InInventory;
        }
    }

    public Owls GetSerializedState() {
        return owls;
    }

    /// <summary>
    /// The parameter shadows the field. The incoming object's list is rebuilt here because
    /// deserialization leaves it empty, and the field's list must already exist from OnEnable.
    /// </summary>
    public void RestoreSerializedState(Owls owls) {
        owls.RegenerateOwlList();

        for (int i = 0; i < this.owls.allOwls.Count; i++) {
            this.owls.allOwls[i].state = owls.allOwls[i].state;

            // Any owl that was picked up hides its scene pickup. Basket owls also replay
            // AddItemToBasket, which reapplies the center-of-mass shift and possibly the unlock.
            if (this.owls.allOwls[i].state != OwlState.NotPickedUp) {
                this.owls.allOwls[i].clickableItem.gameObject.SetActive(false);
                if (this.owls.allOwls[i].state == OwlState.InBasket) {
                    AddItemToBasket(this.owls.allOwls[i]);
                }
            }
        }
    }

    void Update() {
        // Try to place an item into the basket
        if (Inventory.IsItemCurrentlySelected(OwlItem) && raycaster.TryClickObjects(seesawBasket)) {
            var itemCounter = Inventory.Items.Count(item => item == OwlItem);
            GameAnalyticsEvent.SendEvent("PutInBasket " + itemCounter + " Items");
            // Every owl of this type leaves the inventory at once, so each owl in the InInventory
            // state moves to the basket in the same click.
            Inventory.RemoveAllItemsOfType(OwlItem);
            foreach (Owl owl in owls.allOwls) {
                if (owl.state == OwlState.InInventory) {
                    owl.state = OwlState.InBasket;
                    AddItemToBasket(owl);
                }
            }


            // Listeners are notified after each basket click, whether or not this was the final
            // owl.
            if (OwlsPutInBasket != null) {
                OwlsPutInBasket();
            }
        }
    }

    void AddItemToBasket(Owl owl) {
        var item = owl.objectInBasket;
        item.SetActive(true);

        // When all items are in the basket, lift the blocker that previously stopped the player from entering it
        if (AreAllItemsInBasket()) {
            // Once all six owls are in, the center of mass jumps to three times the target, here
            // (4.5, 0, 0) by default. The shift below is then still applied on top of it.
            seesawRB.centerOfMass = (centerOfMassTarget * 3);
            blocker.SetActive(false);
            counterWeight.allOwlsInBasket = true;
            AudioManager.CheckAndPlay(audioEventClear);
        }

        // Each owl moves the x of the center of mass by 1/24 of the gap between the initial value
        // and the target. For example, with an initial x of 0 and a target of 1.5, the shift is
        // -0.0625, so x rises by 0.0625 per owl.
        float shiftPerOwl = (initialCenterOfMass.localCenterOfMass.x - centerOfMassTarget.x) / 24f;
        seesawRB.centerOfMass -= new Vector3(shiftPerOwl, 0, 0);

        AudioManager.CheckAndPlay(placeOwl);
    }

    /// <summary>
    /// With the six-entry list, this is true only when every owl has state InBasket.
    /// </summary>
    public bool AreAllItemsInBasket() {
        return owls.allOwls.All(owl => owl.state == OwlState.InBasket);
    }
}
