/*
 * Static helpers for scripted player moments. They enter and leave the CustomAnimation action
 * state and lock or unlock movement, crawling and camera control. They can also limit camera
 * angles relative to the player's facing and tween the player or camera transform. Each lock adds
 * or removes one bit in a canControl mask, so each Disable call should be paired with its Enable
 * call. Tweens use iTween.ValueTo with a hidden helper object carrying this component as the
 * update target. The helper's instance methods write each tweened value to the transform, and the
 * helper is destroyed one second after the tween's duration.
 */
using Obvaria;
using UnityEngine;

public class CustomAnimation : MonoBehaviour {

    /// <summary>
    /// One bit, added to and removed from both the vertical and the horizontal camera masks.
    /// </summary>
    private const uint CameraLockFlag = 1024;
    /// <summary>
    /// Movement and crawling use separate bits, so each can be locked and released independently of
    /// the other.
    /// </summary>
    private const uint CharacterMotorLockFlag = (uint)CharacterMotor.CanControlLockMasks.CustomAnimation;
    private const uint CharacterCrawlingLockFlag = (uint)CharacterMotor.CanControlLockMasks.CrawlingSystem;

    private static Transform Player {
        get {
            return AssetManager.Player.transform;
        }
    }
    /// <summary>
    /// Resolves to the camera behaviour's own transform, which the twist-bone tweens move and
    /// rotate.
    /// </summary>
    public static Transform TwistBone {
        get {
            return CameraBehaviour.transform;
        }
    }
    private static CameraBehaviour CameraBehaviour {
        get {
            return AssetManager.CameraBehaviour;
        }
    }
    /// <summary>
    /// Looked up with GetComponent on every access rather than cached.
    /// </summary>
    private static CharacterMotor Motor {
        get {
            return Player.GetComponent<CharacterMotor>();
        }
    }

    /// <summary>
    /// Returns the state machine's result for entering the CustomAnimation action state;
    /// StopCustomAnimation leaves the same state.
    /// </summary>
    public static bool TryStartCustomAnimation() {
        return AnimationStateMachine.TryEnterActionState(AnimationStateMachine.ActionState.CustomAnimation);
    }

    public static void StopCustomAnimation() {
        AnimationStateMachine.LeaveActionState(AnimationStateMachine.ActionState.CustomAnimation);
    }

    public static void LimitCameraMovement(float cameraLimitMinX = -180, float cameraLimitMaxX = 180, float cameraLimitMinY = -85, float cameraLimitMaxY = 80) {
        var playerRotation = Player.transform.eulerAngles.y;
        // Horizontal limits are offsets from the player's yaw: at yaw 90 the defaults give -90 and
        // 270 before ClampDegrees180. Vertical limits pass through unchanged.
        var adjustedLimitMinX = MathUtils.ClampDegrees180(playerRotation + cameraLimitMinX);
        var adjustedLimitMaxX = MathUtils.ClampDegrees180(playerRotation + cameraLimitMaxX);
        CameraBehaviour.SetAngleLimits(adjustedLimitMinX, adjustedLimitMaxX, cameraLimitMinY, cameraLimitMaxY);
    }

    public static void UnlimitCameraMovement() {
        // Resets both axes instead of restoring whatever limits were set before
        // LimitCameraMovement.
        CameraBehaviour.ResetHorizontalLimits();
        CameraBehaviour.ResetVerticalLimits();
    }

    public static void DisablePlayerMovement() {
        // Sets the movement bit on the motor's canControl mask; EnablePlayerMovement clears the
        // same bit.
        Motor.canControl.AddFlag(CharacterMotorLockFlag);
    }

    public static void EnablePlayerMovement() {
        Motor.canControl.RemoveFlag(CharacterMotorLockFlag);
    }

    public static void DisablePlayerCrawling() {
        Motor.canControl.AddFlag(CharacterCrawlingLockFlag);
    }

    public static void EnablePlayerCrawling() {
        Motor.canControl.RemoveFlag(CharacterCrawlingLockFlag);
    }

    public static void DisableCameraMovement() {
        // Both camera axes receive the same bit, and EnableCameraMovement removes it from both.
        CameraBehaviour.canControlCameraVertical.AddFlag(CameraLockFlag);
        CameraBehaviour.canControlCameraHorizontal.AddFlag(CameraLockFlag);
    }

    public static void EnableCameraMovement() {
        CameraBehaviour.canControlCameraVertical.RemoveFlag(CameraLockFlag);
        CameraBehaviour.canControlCameraHorizontal.RemoveFlag(CameraLockFlag);
    }

    public static void TweenPlayerToPositionAndRotation(Vector3 position, Vector3 rotationEulerAngles, float time, iTween.EaseType easeType = iTween.EaseType.linear) {
        // Passing CustomAnimation to the constructor adds the component that receives iTween's
        // onupdate calls. Destroying at time + 1 leaves the helper alive until the tween has
        // finished.
        var helper = new GameObject("CustomAnimation iTween helper", new[] { typeof(CustomAnimation) });
        helper.hideFlags = HideFlags.HideInHierarchy;
        Destroy(helper, time + 1);

        // Interpolates from the current position to the target and calls UpdatePlayerPosition on
        // the helper at each step; the tween is attached to the player's GameObject.
        iTween.ValueTo(Player.gameObject, iTween.Hash("from", Player.position, "to", position, "time", time, "easetype", easeType, "onupdate", "UpdatePlayerPosition", "onupdatetarget", helper));
        //make sure we move by rotating left / right, not by rotating further or rotating multiple circles;
        rotationEulerAngles = MathUtils.ClosestRotation(rotationEulerAngles, Player.eulerAngles);

        // Uses the same duration and easing as the position tween, so position and rotation arrive
        // together.
        iTween.ValueTo(Player.gameObject, iTween.Hash("from", Player.eulerAngles, "to", rotationEulerAngles, "time", time, "easetype", easeType, "onupdate", "UpdatePlayerRotation", "onupdatetarget", helper));
    }

    public static void TweenTwistBoneToPositionAndRotation(Vector3 position, Vector3 rotationEulerAngles, float time, iTween.EaseType easeType = iTween.EaseType.linear) {
        var helper = new GameObject("CustomAnimation iTween helper", new[] { typeof(CustomAnimation) });
        helper.hideFlags = HideFlags.HideInHierarchy;
        Destroy(helper, time + 1);
        iTween.ValueTo(TwistBone.gameObject, iTween.Hash("from", TwistBone.position, "to", position, "time", time, "easetype", easeType, "onupdate", "UpdateTwistBonePosition", "onupdatetarget", helper));

        //make sure we move by rotating left / right, not by rotating further or rotating multiple circles;
        rotationEulerAngles = MathUtils.ClosestRotation(rotationEulerAngles, TwistBone.eulerAngles);
        // easeType is not passed here, so only the position tween uses it.
        iTween.ValueTo(TwistBone.gameObject, iTween.Hash("from", TwistBone.eulerAngles, "to", rotationEulerAngles, "time", time, "onupdate", "UpdateTwistBoneRotation", "onupdatetarget", helper));
    }

    public static void TweenTwistBoneRotation(Vector3 rotationEulerAngles, float time, iTween.EaseType easeType = iTween.EaseType.linear) {
        var helper = new GameObject("CustomAnimation iTween helper", new[] { typeof(CustomAnimation) });
        helper.hideFlags = HideFlags.HideInHierarchy;
        Destroy(helper, time + 1);

        //make sure we move by rotating left / right, not by rotating further or rotating multiple circles;
        rotationEulerAngles = MathUtils.ClosestRotation(rotationEulerAngles, TwistBone.eulerAngles);
        // Rotation only; the twist bone's position is left as it is.
        iTween.ValueTo(TwistBone.gameObject, iTween.Hash("from", TwistBone.eulerAngles, "to", rotationEulerAngles, "time", time, "onupdate", "UpdateTwistBoneRotation", "onupdatetarget", helper));
    }

    //These are called via iTween's onupdatetarget property.
    void UpdatePlayerPosition(Vector3 newPosition) {
        // Player is resolved on each call, so each step writes to the current player's transform.
        Player.position = newPosition;
    }

    void UpdatePlayerRotation(Vector3 newRotationEuler) {
        // Because ClosestRotation aligned the endpoints, these interpolated angles turn the short
        // way round.
        Player.eulerAngles = newRotationEuler;
    }

    void UpdateTwistBonePosition(Vector3 newPosition) {
        TwistBone.position = newPosition;
    }

    void UpdateTwistBoneRotation(Vector3 newRotationEuler) {
        TwistBone.eulerAngles = newRotationEuler;
    }

}
