/*
 * Heap variant of the AI controller. It shakes the camera after each successful spawn and sets the
 * volumes of its spoken-argument audio every frame to match the selected audio language. It also
 * exposes working-memory flags for attacking and look-around. Its reset hook turns
 * shouldUseLookAround back on, undoing the ShouldUseLookAround(false) that scripted spawns apply.
 */
using UnityEngine;
using RAIN.Navigation;
using RAIN.Navigation.Graph;
using RAIN.Core;
using RAIN.Action;
using RAIN.Representation;
using RAIN.Perception.Sensors;
using RAIN.Navigation.Targets;

public class RAINBehaviourHeap : RAINBehaviour
{
	[SerializeField] private PlayerAudioSource audioHeapKills;

	[SerializeField] private PlayerAudioSource audioArguments;
	[SerializeField] private PlayerAudioSource audioArgumentsNorwegian;

	[SerializeField] CameraShake.CameraShakeData cameraShakeData = new CameraShake.CameraShakeData (0, 0, 0);

	public void MsgPlayerHasBeenKilled()
	{
		Debug.Log ("Stop kill var");
		animator.SetBool("Kill", false);
	}

	void LateUpdate ()
	{
		SetAudioLanguageVolume ();
	}
	
	private void SetAudioLanguageVolume()
	{
		string selectedLanguage = Settings.SelectedAudioLanguage;

		// Only these two language values change the volumes, and any other value leaves the last
		// volumes in place.
		if (selectedLanguage == "Norwegian") {	
			audioArguments.SetVolumeAll(0);
			audioArgumentsNorwegian.SetVolumeAll(1);
		}
		
		if (selectedLanguage == "English") {		
			audioArguments.SetVolumeAll(1);	
			audioArgumentsNorwegian.SetVolumeAll(0);
		}
	}
		
	public void OnFootDown( string foot )
	{
		Debug.Log ("On Foot Down " + foot);
	}

	public override bool Spawn(Transform spawnPoint, bool spawnInstantly = false)
	{
		bool spawnResult = base.Spawn (spawnPoint, spawnInstantly);

		if (spawnResult) {
			// The shake uses the serialized data, which defaults to all zeros.
			AssetManager.CameraBehaviour.CameraShakeAngular (cameraShakeData.amount, cameraShakeData.duration, cameraShakeData.delay, cameraShakeData.rollof);
		}

		return spawnResult;
	}

	public void AudioKill()
	{
		audioHeapKills.PlayAll (false);
	}

	public bool IsAttackingPlayer()
	{
		// Level04_HeapSpawn checks this flag so its standing-still failsafe does not fire during
		// an attack.
		return rig.AI.WorkingMemory.GetItem<bool> ("isAttacking");
	}

	public void ShouldUseLookAround(bool value)
	{
		rig.AI.WorkingMemory.SetItem<bool> ("shouldUseLookAround", value);
	}

	protected override void CustomVariableResetAndDespawn() { 
		rig.AI.WorkingMemory.SetItem<bool>("shouldUseLookAround", true);
	}
}
