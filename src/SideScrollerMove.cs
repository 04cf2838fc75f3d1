/*
 * Moves a CharacterController left or right with the A and D keys, turning the character toward
 * the key's direction and then moving it along its current facing.
 */
using UnityEngine;

[RequireComponent(typeof(CharacterController))]
public class SideScrollerMove : MonoBehaviour
{
    private CharacterController controller;
    public float movementSpeed = 10f;
    public float rotationSpeed = 100f;

    // Use this for initialization
    void Start()
    {
        controller = GetComponent<CharacterController>();
    }

    // Update is called once per frame
    void Update()
    {
        // Both keys are checked separately, so holding A and D together turns and moves the
        // character twice in the same frame.
        if( Input.GetKey(KeyCode.A) )
        {
            LookAtDirection(-Vector3.right);
            Move();
        }

        if( Input.GetKey(KeyCode.D) )
        {
            LookAtDirection(Vector3.right);
            Move();
        }
    }

    public void LookAtDirection(Vector3 targetDirection)
    {
        // Slerp clamps its factor to 1, so at 100 per second and 60 fps (about 1.67) the turn
        // happens in a single frame.
        gameObject.transform.rotation = Quaternion.Slerp(gameObject.transform.rotation, Quaternion.LookRotation(targetDirection), rotationSpeed * Time.deltaTime);
    }

    public void Move()
    {
        // Movement follows the current facing, which may still be turning, and
        // CharacterController.Move applies no gravity.
        Vector3 move = gameObject.transform.forward * movementSpeed;

        controller.Move(move * Time.deltaTime);
    }
}
