/*
 * Records the museum as the current level and saves on Start. If the pajama was unlocked before,
 * Start reopens the chest and repeats the pickup so the pajama stays hidden. When the player
 * enters the trigger while the chest is closed, the chest unlocks only if all drawing achievements
 * are complete or _debug is set. Once the door is unlocked, clicking the pajama collider hides the
 * pajama, plays the sound and records the unlock.
 */
using UnityEngine;

public class MuseumPajamaChestUnlocker : MonoBehaviour
{
	[SerializeField]
	private DoorBehaviour _chestDoorBehaviour;
    [SerializeField]
    private MeshRenderer _pajamaRenderer;
    [SerializeField]
    private Collider _pajamaCollider;
    [SerializeField]
    private GameObject[] _objectsToEnableOnUnlock, _objectsToDisableOnUnlock;
    [SerializeField]
    private PlayerAudioSource _pickupSound;

    private bool _isOpen = false;

	[SerializeField]
	private bool _debug;

    public void Start()
    {
        GameProgress.currentProgress.currentLevel = GameLevel.LevelMuseum;
        GameFileSerializer.SaveCurrentGame();

        if(Pajamas.HasUnlockedMuseumPajama)
        {
            UnlockChest();
            PickupPajama();
        }
    }

    public void UnlockChest()
    {
        // Unlocking the door is what allows Update to accept pajama clicks.
        _chestDoorBehaviour.IsLocked = false;
        _chestDoorBehaviour.OpenDoorAuto();
        _isOpen = true;

        foreach (var item in _objectsToEnableOnUnlock)
        {
			item.SetActive(true);
        }
        
        foreach (var item in _objectsToDisableOnUnlock)
        {
			item.SetActive(false);
        }
    }

    public void PickupPajama()
    {
        if (Debug.isDebugBuild)
        {
            Debug.Log("Museum Chest Unlocker picking up pajama");
        }

        _pajamaRenderer.enabled = false;

        AudioManager.CheckAndPlay(_pickupSound);
        
		Pajamas.Instance.UnlockMuseumPajama();
    }

    private void Update()
    {
        if (_chestDoorBehaviour.IsLocked == false && AssetManager.Raycaster.TryClickObject(_pajamaCollider))
        {
            PickupPajama();
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        // _isOpen stops repeated entries from unlocking again.
        if (other.gameObject == AssetManager.Player && _isOpen == false)
        {
			if (AchievementDrawings.Instance.CheckCompletedAllAchievement() || _debug)
			{
				UnlockChest();
			}
        }
    }
}
