/*
 * Lets the player take a pendant by aiming at it and clicking. The first time, this hides the
 * pendant, plays the pickup sound, and activates the shadow being with the player as a target. It
 * also unlocks and swings open the door and enables the end trigger and pipe audio. Update polls
 * the player's raycaster every frame, so Start must cache the raycaster first.
 */
using UnityEngine;

public class Level01Event13_ActivateShadow : MonoBehaviour
{
  [SerializeField] Rigidbody pendant;
  [SerializeField] PlayerAudioSource pendantPicupSound;
  [SerializeField] PlayerAudioSource pendantPicupSound2;
  [SerializeField] GameObject shadowBeing;
  [SerializeField] GameObject door;
  [SerializeField] GameObject endTrigger;
  [SerializeField] GameObject pipeAudioObject;

  private PlayerRaycaster raycaster;

  private bool activatedOnce;

  private void Start()
  {
    raycaster = AssetManager.Player.GetComponent<PlayerRaycaster>();
  }

  private void Update()
  {
    if (raycaster.HasHit == false) return;
    RaycastHit hit = raycaster.ClosestHit;
    Rigidbody hitRigidbody = hit.collider.attachedRigidbody;

    if (pendant != null && hitRigidbody == pendant)
    {
      // The pendant is flagged as interactable whenever it is aimed at, even from far away; taking
      // it also needs the close hit.
      raycaster.FoundInteractableObject();
      if (InputHandler.IsActionPressed(KeybindingsMapper.Action.LeftMouse) && raycaster.HasCloseHit)
      {
        OnPendantTaken();
      }
    }
  }

  private void OnPendantTaken()
  {
    if (activatedOnce) return;
    activatedOnce = true;

    pendant.gameObject.SetActive(false);

    AudioManager.CheckAndPlay(pendantPicupSound);

    if (shadowBeing != null)
    {
      shadowBeing.SetActive(true);
      AgentBehaviourShadow behaviour = shadowBeing.GetComponent<AgentBehaviourShadow>();

      // This check keeps the player from being added twice to the shadow's target list.
      if (!behaviour.targets.Contains(AssetManager.Player.GetComponent<Rigidbody>()))
      {
        behaviour.targets.Add(AssetManager.Player.GetComponent<Rigidbody>());
      }
    }

    if (door != null)
    {
      door.GetComponent<DoorBehaviour>().IsLocked = false;
      // The door is unlocked and made non-kinematic before its spin is set, so the angular
      // velocity of -8 rad/s about the vertical axis actually moves it.
      door.GetComponent<Rigidbody>().isKinematic = false;
      door.GetComponent<Rigidbody>().angularVelocity = new Vector3(0f, -8f, 0f);
    }

    if (endTrigger != null)
    {
      endTrigger.SetActive(true);
    }

    if (pipeAudioObject != null)
    {
      pipeAudioObject.SetActive(true);
    }
  }
}
