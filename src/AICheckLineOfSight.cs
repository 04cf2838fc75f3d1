using RAIN.Action;
using RAIN.Navigation.Graph;

/// <summary>
/// Custom RAIN action for the AI's line-of-sight check. Behaviour-tree assets name custom actions
/// by class name, so the name stays as it is. RAINBehaviour seeds lastKnownGraph with the
/// navigator's graph on every spawn and clears it when the AI is deactivated.
/// </summary>
public class AICheckLineOfSight : RAINAction
{
	public static RAINNavigationGraph lastKnownGraph;
}
