/*
 * Runs a three-piece puzzle in which each piece is an inventory item placed at a spot in the
 * world. Each frame, Update checks the raycaster and the selected item. Clicking an unplaced
 * piece's placement body with its item selected shows the missing mesh, dissolves the matching
 * roots, plays a light animation, audio and vibration, opens an occlusion portal and uses up the
 * item. GetSerializableState exports the placed item types, and RestoreSerializedState rebuilds
 * them through the immediate variants. These skip the fades, audio and vibration.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Level03Event_Puzzle : MonoBehaviour
{
    [Serializable]
    public class Item
    {
        public InventoryItem itemType;
        public bool hasBeenPutInPuzzle;
        public MeshRenderer missingPuzzlePiece;
        public Rigidbody clickableObjectForPlacing;
        public Collider[] collidersToDisable;
        public ClickableInventoryItem itemInWorld;
        public OcclusionPortal occlusionPortal;
    }

    /// <summary>
    /// A shader float on the roots materials, taken from 0 to 1 by FadeMaterial or set straight to
    /// 1 on restore.
    /// </summary>
    private const string MaterialPropertyName = "_Amount";

    [SerializeField]
    private List<Item> puzzlePieces = new List<Item>();
    [SerializeField]
    private MeshRenderer rootsLeft;
    [SerializeField]
    private MeshRenderer rootsRight;
    [SerializeField]
    private MeshRenderer rootsLibrary;
    [SerializeField]
    private AmbiencePlayer audioBucket;
    [SerializeField]
    private GameObject audioBucketobject;
    [SerializeField]
    private PlayerAudioSource audioRoots;
    [SerializeField]
    private PlayerAudioSource audioRootsLeft;
    [SerializeField]
    private PlayerAudioSource audioRootsRight;
    [SerializeField]
    private PlayerAudioSource audioMother;
    [SerializeField]
    private PlayerAudioSource audioPuzzle;
    [SerializeField]
    private Animation lightRootsLeft;
    [SerializeField]
    private Animation lightRootsRight;
    [SerializeField]
    private Animation lightRootsCenter;
    [SerializeField]
    private DoorBehaviour kidRoomAirduct;
    [SerializeField]
    private float materialFadeDuration = 1;
    /// <summary>
    /// Fired once for each placement in PickupItem.
    /// </summary>
    [SerializeField]
    private GamepadVibration.VibrationSettings rootDissolveVibration = new GamepadVibration.VibrationSettings(true, 0.5f, 0.5f, 1.0f, 0, false, null);

    private PlayerRaycaster raycaster;
    private InventoryVisualization inventoryVisualization;

    private void OnEnable()
    {
        LocalizationManager.SetHint("Hint");
        LocalizationManager.SetLevel("Level03");
        // Both cached components are needed by Update, so they are read before any frame runs.
        raycaster = AssetManager.Player.GetComponent<PlayerRaycaster>();
        inventoryVisualization = AssetManager.Player.GetComponent<InventoryVisualization>();

        ReferenceVerifier.VerifyAllReferences(this, ReferenceVerifier.VariableMode.All);
        ErrorCheck();

        // The handler is removed again in OnDisable; the right-wing pickup unlocks the airduct as soon as
        // it is picked up, before it is placed.
        Inventory.ItemAdded += OnInventoryItemAdded;
    }

    private void OnDisable()
    {
        // On a scene unload the inventory can be gone first.
        if (Singleton<Inventory>.Instance != null)
            Inventory.ItemAdded -= OnInventoryItemAdded;
    }

    private void OnInventoryItemAdded(InventoryItem item)
    {
        if (item == InventoryItem.Level3RightWingPickup)
            UnlockAirductHatch();
    }

    /// <summary>
    /// Only logs, and changes nothing, so a misconfigured piece still runs. Placement bodies must
    /// be kinematic. Layer 13 is the layer the warning names, and a missing world item is reported
    /// as an error.
    /// </summary>
    private void ErrorCheck()
    {
        for (int i = 0; i < puzzlePieces.Count; ++i)
        {
            var puzzlePiece = puzzlePieces[i];

            if (!puzzlePiece.clickableObjectForPlacing.isKinematic)
            {
                Debug.LogError(string.Format("PuzzlePieces[{0}].clickableObjectForPlacing should be a kinematic rigid body.", i), gameObject);
            }

            var layer = puzzlePiece.clickableObjectForPlacing.gameObject.layer;
            if (layer != 13)
            {
                Debug.LogWarning(string.Format("Puzzlepieces[{0}].clickableObjectForPlacing should probably be on layer 'IgnoreAllCollisions' (currently on '{1}').", i, LayerMask.LayerToName(layer)), gameObject);
            }

            if (puzzlePiece.itemInWorld == null)
            {
                Debug.LogError(string.Format("Puzzle Pieces[{0}] is missing a reference to Item In World.", i), gameObject);
            }
        }
    }

    void Start()
    {
        LocalizationManager.SetLevel("Level03");
        LocalizationManager.SetHint("Hint");
    }

    private void Update()
    {
        // With no close hit or no selected item, canUseObject is cleared here. Otherwise the
        // matching piece decides it.
        if (!raycaster.HasCloseHit || !inventoryVisualization.HasItemSelected)
        {
            Singleton<Inventory>.Instance.canUseObject = false;
            return;
        }

        foreach(var puzzlePiece in puzzlePieces)
        {
            if (puzzlePiece.hasBeenPutInPuzzle)
                continue;

            // Storing the result means a placed piece is skipped on later frames; ActivateItem
            // also sets the flag.
            puzzlePiece.hasBeenPutInPuzzle = TryToPlacePuzzlePiece(puzzlePiece);
        }
    }

    /// <summary>
    /// Returns true only when this piece's item is selected and its placement body was clicked this
    /// frame. Until then, canUseObject reports whether the close hit is on this body.
    /// </summary>
    private bool TryToPlacePuzzlePiece(Item puzzleItem)
    {
        if (Inventory.IsItemCurrentlySelected(puzzleItem.itemType))
        {
            Singleton<Inventory>.Instance.canUseObject = raycaster.HasCloseHitOn(puzzleItem.clickableObjectForPlacing);
            if (raycaster.TryClickObject(puzzleItem.clickableObjectForPlacing))
            {
                ActivateItem(puzzleItem);
                // The item leaves the inventory only after the puzzle has changed.
                Inventory.RemoveItem(puzzleItem.itemType);
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// The item type picks the roots renderer, light animation and sounds; only the left wing adds
    /// the mother's voice. Any other type only shows the mesh and sets the flag.
    /// </summary>
    private void ActivateItem(Item item)
    {
        item.missingPuzzlePiece.enabled = true;
        item.hasBeenPutInPuzzle = true;

        switch (item.itemType)
        {
            case InventoryItem.Level3LeftWingPickup:
                
                // Renderer.material returns a per-renderer instance, so only these roots fade.
                PickupItem(rootsLeft.material, lightRootsLeft, item.collidersToDisable, item.occlusionPortal, audioMother, audioPuzzle, audioRootsLeft);
                break;
            case InventoryItem.Level3RightWingPickup:
                PickupItem(rootsRight.material, lightRootsRight, item.collidersToDisable, item.occlusionPortal, audioPuzzle, audioRootsRight);
                break;
            case InventoryItem.Level3LibraryPickup:
                PickupItem(rootsLibrary.material, lightRootsCenter, item.collidersToDisable, item.occlusionPortal, audioPuzzle, audioRoots);
                break;
        }
    }

    private void PickupItem(Material materialToFade, Animation animationToPlay, Collider[] extraCollidersToDisable, OcclusionPortal occlusionPortal, params PlayerAudioSource[] audioSourcesToPlay)
    {
        foreach (Collider c in extraCollidersToDisable)
            c.enabled = false;

        StartCoroutine(FadeMaterial(materialToFade));
        // Dividing the speed stretches the light animation to match the fade. With a duration of
        // 2, a 1-second clip plays over 2 seconds.
        animationToPlay[animationToPlay.clip.name].speed /= materialFadeDuration;
        animationToPlay.Play();

        GamepadVibration.SetVibration(rootDissolveVibration);

        foreach(var audioSrc in audioSourcesToPlay)
            audioSrc.PlayAll();

        // Opening the portal makes the area behind the roots visible to occlusion culling again.
        occlusionPortal.open = true;
    }

    IEnumerator FadeMaterial(Material mat)
    {
        var start = Time.time;

        for (;;)
        {
            // Maps elapsed time onto 0..1 over materialFadeDuration. With a duration of 1, 0.25
            // seconds in writes 0.25.
            var t = Obvaria.MathUtils.ConvertRange(start, start + materialFadeDuration, 0, 1, Time.time);
            if (t >= 1.0f)
            {
                // The last write is exactly 1, so the roots end fully dissolved even if t
                // overshoots.
                mat.SetFloat(MaterialPropertyName, 1f);
                yield break;
            }

            mat.SetFloat(MaterialPropertyName, t);
            yield return new WaitForEndOfFrame();
        }
    }

    private void UnlockAirductHatch()
    {
        kidRoomAirduct.IsLocked = false;
    }

    /// <summary>
    /// Sets the end state of PickupItem at once. The material goes straight to 1, and
    /// normalizedTime 1 makes Play jump to the last frame of the animation.
    /// </summary>
    private void PickupItemImmediately(Material materialToFade, Animation animationToPlay, Collider[] extraCollidersToDisable, OcclusionPortal occlusionPortal)
    {
        foreach (Collider c in extraCollidersToDisable)
            c.enabled = false;

        materialToFade.SetFloat(MaterialPropertyName, 1);
        animationToPlay[animationToPlay.clip.name].normalizedTime = 1;
        animationToPlay.Play();
        occlusionPortal.open = true;
    }

    /// <summary>
    /// Also hides the world pickup for a restored piece. The inventory is not changed.
    /// </summary>
    private void ActivateItemImmediately(Item item)
    {
        item.missingPuzzlePiece.enabled = true;
        item.hasBeenPutInPuzzle = true;
        item.itemInWorld.gameObject.SetActive(false);

        switch (item.itemType)
        {
            case InventoryItem.Level3LeftWingPickup:
                PickupItemImmediately(rootsLeft.material, lightRootsLeft, item.collidersToDisable, item.occlusionPortal);
                break;
            case InventoryItem.Level3RightWingPickup:
                PickupItemImmediately(rootsRight.material, lightRootsRight, item.collidersToDisable, item.occlusionPortal);
                break;
            case InventoryItem.Level3LibraryPickup:
                PickupItemImmediately(rootsLibrary.material, lightRootsCenter, item.collidersToDisable, item.occlusionPortal);
                break;
        }
    }



    /// <summary>
    /// Returns the placed item types in list order, or an empty array when nothing is placed.
    /// </summary>
    public InventoryItem[] GetSerializableState()
    {
        return puzzlePieces.Where(item => item.hasBeenPutInPuzzle)
                           .Select(item => item.itemType)
                           .ToArray();
    }

    /// <summary>
    /// Every entry must match some piece's itemType. List.Find returns null otherwise, and
    /// ActivateItemImmediately reads from the result.
    /// </summary>
    public void RestoreSerializedState(InventoryItem[] items)
    {
        foreach(InventoryItem item in items)
        {
            var puzzleItem = puzzlePieces.Find(i => i.itemType == item);
            ActivateItemImmediately(puzzleItem);
        }
    }
}
