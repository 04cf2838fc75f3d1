/*
 * Turns the crank by setting its angular velocity directly toward the angle of the gamepad look
 * stick, or of the mouse relative to the crank's on-screen center. While the mouse drives it, the
 * game state is CrankDirectInput and movement input is off; releasing the button restores both. If
 * the required turn exceeds maxDeltaAng, overSpeed switches the rest of the grab to the inherited
 * torque rotation until StopRotating clears it.
 */
using UnityEngine;

/// <summary>
/// Крутилка с прямым вводом с разного типа контроллера
/// </summary>
public class RotatableCrankDirectInput : RotatableCrank
{
    /// <summary> Центр крутилки</summary>
    [SerializeField]
    private Transform crankCenterTransform;
    /// <summary> Ось, вокруг которой будет вращаться объект </summary>
    [SerializeField]
    private Vector3 worldRotationAxis;
    /// <summary> Максимальный угол, на который может повернуться объект</summary>
    [SerializeField]
    private float maxDeltaAng;
    /// <summary> Сила вращения</summary>
    [SerializeField]
    private float forceMultiplierDirectInput;

    /// <summary> Отклонение (в угл.градусах) углового расположения</summary>
    private float deltaAng;
    /// <summary> Угол</summary>
    private float ang;

    private bool overSpeed;
    protected override void RotateCrank ()
    {
        if (overSpeed)
        {
            // In this fallback, the mouse path's game state and input lock are undone on every
            // step.
            if (!Settings.UseJoystick)
            {
                GameManager.State = GameManager.SystemState.Playing;
                InputHandler.acceptMovementInput = true;
            }
            base.RotateCrank();
        }
        else
        {
            if (Settings.UseJoystick)
            {
                CalculateRotation(InputHandler.CurrentLookJoystick);
            }
            else
            {
                GameManager.State = GameManager.SystemState.CrankDirectInput;
                InputHandler.acceptMovementInput = false;
                var crankPosition = AssetManager.MainCamera.WorldToViewportPoint(crankCenterTransform.position);
                var mousePosition = AssetManager.MainCamera.ScreenToViewportPoint(Input.mousePosition);
                // Both points are in viewport space, so the vector runs from the crank center to
                // the cursor.
                CalculateRotation(mousePosition - crankPosition);
                if (Input.GetMouseButtonUp(0))
                {
                    crank.angularVelocity = Vector3.zero;
                    GameManager.State = GameManager.SystemState.Playing;
                    InputHandler.acceptMovementInput = true;
                    base.StopRotating();
                    return;
                }
            }
            
            ApplyRotation();
        }
    }
    
    // вычисление угла, нужного для поворота
    private void CalculateRotation (Vector2 InputVector)
    {
        var x2 = InputVector.x*InputVector.x;
        var y2 = InputVector.y*InputVector.y;
        var length = Mathf.Sqrt(x2 + y2);

        // The input's angle is measured from +y and is positive toward +x. Example: (1,0) gives
        // 90, (-1,0) gives -90 and then 270 after Repeat, and (0,-1) gives 180 because
        // Mathf.Sign(0) is 1. A zero input divides by zero and yields NaN.
        ang = Mathf.Sign(Mathf.Asin(InputVector.x / length))*Mathf.Acos(InputVector.y / length)*Mathf.Rad2Deg;
        ang = Mathf.Repeat(ang, 360);
        deltaAng = ang - crank.transform.localEulerAngles.z;
        // Wraps the difference into -180 to 180 so that the shorter way round is taken. Example:
        // target 350 and current 10 give 340, which becomes -20.
        if (deltaAng > 180)
        {
            deltaAng -= 360;
        }
        if (deltaAng < -180)
        {
            deltaAng += 360;
        }
        if (Mathf.Abs(deltaAng) > maxDeltaAng)
        {
            overSpeed = true;
        }
    }

    // поворот объекта
    private void ApplyRotation ()
    {
        crank.maxAngularVelocity = float.PositiveInfinity;
        // Velocity scales with the remaining angle, so the crank slows as it closes in; the cap
        // was lifted just above so this is not clamped.
        var newangularVelocity = worldRotationAxis*deltaAng*Mathf.Deg2Rad*forceMultiplierDirectInput;
        if (newangularVelocity.ContainsNaN())
        {
            newangularVelocity = Vector3.zero;
        }
        crank.angularVelocity = newangularVelocity;
    }
    /// <summary>
    /// Остановка вращения
    /// </summary>
    /// <param name="forceStop"> Принудительная ли остановка</param>
    protected override void StopRotating (bool forceStop = false)
    {
        if (overSpeed)
        {
            overSpeed = false;
            base.StopRotating();
            return;
        }
        if (Settings.UseJoystick)
        {
            crank.angularVelocity = Vector3.zero;
            base.StopRotating();
        }
        else
        {
            // In mouse mode, a non-forced stop while the button is still held is ignored.
            if (!Input.GetMouseButton(0) || forceStop)
            {
                crank.angularVelocity = Vector3.zero;
                GameManager.State = GameManager.SystemState.Playing;
                InputHandler.acceptMovementInput = true;
                base.StopRotating();
            }
        }
    }
}
