/*
 * Holds a CustomState value for the animator and forwards each SetCustomState overload to the
 * generic base method, storing the given state first; the overload without a state resends the
 * stored one.
 */
using UnityEngine;

public class AgentMecanimHyda : AgentMecanim {

    public enum CustomState
    {
        None = 0,
        Attack = 1,
        InWater= 2
    }

    public CustomState customState = CustomState.None;

    public void SetCustomState(float resetAfterSeconds = 0f)
    {
        SetCustomState<CustomState>(customState, resetAfterSeconds);
    }

    public void SetCustomState(CustomState state, float resetAfterSeconds = 0f)
    {
        customState = state;
        SetCustomState<CustomState>(state, resetAfterSeconds);
    }

    public void SetCustomState(string stateMachineName, string stateName, CustomState state, float resetAfterSeconds = 0f)
    {
        customState = state;
        SetCustomState<CustomState>(stateMachineName, stateName, state, resetAfterSeconds);
    }
}
