using UnityEngine;

/// <summary>
/// Each overload sets customState before the generic call, except the parameterless one, which
/// reuses the current value.
/// </summary>
public class AgentMecanimHeap : AgentMecanim {
	/* HeapStates defines its own override for animations.
	 * Only exceptional cases should be possible to not launch a script for specific things on animation script
	 */
	public enum CustomState {
		None,
		LookAround,
		SpawnCloset,
		Kill
	}
	
	public CustomState customState;

	//Randomize to idle-animations
	public void SetCustomState(float resetAfterSeconds = 0)
	{
		SetCustomState<CustomState>        (customState, resetAfterSeconds);
	}
	
	public void SetCustomState(CustomState state, float resetAfterSeconds = 0)
	{
		customState = state;
		SetCustomState<CustomState>        (state, resetAfterSeconds);
	}
	
	/// <summary>
	/// Uses the enum name as the state machine name.
	/// </summary>
	public void SetCustomState(CustomState state, string stateName, float resetAfterSeconds = 0)
	{
		customState = state;
		SetCustomState<CustomState>        (state.ToString(), stateName, state, resetAfterSeconds);
	}

	public void SetCustomState(string stateMachineName, string stateName, 
		CustomState state, float resetAfterSeconds = 0)
	{
		customState = state;
		SetCustomState<CustomState>        (stateMachineName, stateName, state, resetAfterSeconds);
	}
}
