/*
 * Keeps the puzzle piece behind the picture frozen until the gravity gun picks up the picture
 * frame, then hands the piece over to physics.
 */
using UnityEngine;

public class Level03Event_PuzzleBehindPicture : MonoBehaviour
{
    [SerializeField]
    private Rigidbody pictureFrame;

    [SerializeField]
    private Rigidbody puzzlePiece;

    GravityGunSingular gravityGun;

    void OnEnable()
    {
        gravityGun = AssetManager.CameraBehaviour.GetComponent<GravityGunSingular>();
        gravityGun.PickedUpObject += GravityGunPickedUpObject;
        puzzlePiece.isKinematic = true;

        ReferenceVerifier.VerifyAllReferences(this);
    }

    void GravityGunPickedUpObject(Rigidbody rb)
    {
        if (rb == pictureFrame)
        {
            FrameClicked();
        }
    }
    void FrameClicked()
    {
        puzzlePiece.isKinematic = false;
        // Unsubscribing makes the release happen only once; later pickups of the frame are
        // ignored.
        gravityGun.PickedUpObject -= GravityGunPickedUpObject;
    }
}
