using UnityEngine;

public class Level02Saver : MonoBehaviour 
{
	[SerializeField]
	private Level02Event_Seesaw seesawEvent;

	private Level02Event_Seesaw.Owls owls;

	private void OnEnable() {
		this.owls = seesawEvent.GetSerializedState();

		DelayedExecution.AddDelayedCallback(0f, delegate() { //We do this delayed to make sure the pickup handlers are hooked up after the items are set up
			foreach (var owl in owls.allOwls) {
				// The save is deferred to a later callback rather than made inside the pickup
				// event itself.
				owl.clickableItem.OnItemPickup += delegate(ClickableInventoryItem item) {
					DelayedExecution.AddDelayedCallback(0f, SaveProgress, false, DelayedExecution.Mode.Normal);
				};
			}
		}, false, DelayedExecution.Mode.Normal);
		// Putting owls in the basket also saves straight away.
		seesawEvent.OwlsPutInBasket += SaveProgress;
	}
	
	private void SaveProgress() {
		GameFileSerializer.SaveCurrentGame();
	}

}
