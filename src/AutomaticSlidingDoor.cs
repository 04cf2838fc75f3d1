/*
 * Each physics step moves a door rigidbody toward the open transform while any attachment point is
 * attached, and toward the closed transform otherwise. It remembers whether the door moved last
 * step, so only the start of a movement schedules the door sound.
 */
using System.Linq;
using UnityEngine;

public class AutomaticSlidingDoor : MonoBehaviour
{
    [SerializeField]
    private Rigidbody doorRB;

    [SerializeField]
    private float openSpeed = 1f;

    [SerializeField]
    private Transform openPosition; 

    [SerializeField]
    private Transform closedPosition; 

    [SerializeField]
    private AttachmentPoint[] attachments;

	[SerializeField]
	private PlayerAudioSource audioDOOR;

	private bool wasMoving;


    private void FixedUpdate()
    {
        Vector3 targetPos = attachments.Any(a => a.IsCurrentlyAttached) ? openPosition.position : closedPosition.position;

        // MoveTowards caps the step at fixedDeltaTime times openSpeed and never overshoots: with a
        // 0.02 s step and speed 1, the door moves at most 0.02 units.
        Vector3 newPos = Vector3.MoveTowards(doorRB.position, targetPos, Time.fixedDeltaTime * openSpeed);

        bool isMoving = newPos != doorRB.position;
        bool startedMoving = isMoving && !wasMoving;
        wasMoving = isMoving;

        this.doorRB.MovePosition(newPos);

		// Schedules a sound one second later when the door starts moving.
		if (startedMoving)
		DelayedExecution.AddDelayedCallback (1, () => 
		{
			AudioManager.CheckAndPlay(audioDOOR);
		});
    }
}
