/*
 * Posts the hintCollection text to the screen as a hint on player entry: on the first entry only
 * when playOnce is set, otherwise on every entry.
 */
using UnityEngine;

public class TriggerHint : EventBase {
	[SerializeField]
	private string hintCollection;

	[SerializeField]
	private bool		overrideAll;
	
	[SerializeField]
	private bool		playOnce = true;

	protected override void PlayerEnteredTriggerOnce ()
	{
		if (playOnce)
		{
			ScreenTextManager.PostToScreen(hintCollection, overrideAll, 0, PostToScreenType.Hint);
		}
	}

	protected override void PlayerEnteredTrigger ()
	{
		if (!playOnce)
		{
			ScreenTextManager.PostToScreen(hintCollection, overrideAll, 0, PostToScreenType.Hint);
		}
	}
}
