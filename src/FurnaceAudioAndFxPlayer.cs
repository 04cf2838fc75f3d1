/*
 * Pairs each of four furnace moments (landing, tearing loose, chomp and roar) with a sound and an
 * angular camera shake. Each public method plays every clip of its PlayerAudioSource and then
 * passes its own shake settings to the shared camera behaviour held by AssetManager. No state is
 * kept, so the methods can run in any order and any number of times.
 */
using UnityEngine;

public class FurnaceAudioAndFxPlayer : MonoBehaviour {

    /// <summary>
    /// All eight references are set in the inspector. An unassigned audio source makes its Play
    /// method fail before the camera shake runs.
    /// </summary>
    [SerializeField]
    PlayerAudioSource furnaceLandingAudio;
    [SerializeField]
    PlayerAudioSource furnaceTearLooseAudio;
    [SerializeField]
    PlayerAudioSource furnaceChompAudio;
    [SerializeField]
    PlayerAudioSource furnaceRoarAudio;
    [SerializeField]
    CameraShake.CameraShakeData cameraShakeLanding;
    [SerializeField]
    CameraShake.CameraShakeData cameraShakeTearLoose;
    [SerializeField]
    CameraShake.CameraShakeData cameraShakeChomp;
    [SerializeField]
    CameraShake.CameraShakeData cameraShakeRoar;


    public void PlayFurnaceLandingAudio() {
        furnaceLandingAudio.PlayAll();
        AssetManager.CameraBehaviour.CameraShakeAngular(cameraShakeLanding);
    }
    public void PlayFurnaceTearLooseAudio() {
        furnaceTearLooseAudio.PlayAll();
        AssetManager.CameraBehaviour.CameraShakeAngular(cameraShakeTearLoose);
    }
    public void PlayFurnaceChompAudio() {
        furnaceChompAudio.PlayAll();
        AssetManager.CameraBehaviour.CameraShakeAngular(cameraShakeChomp);
    }
    public void PlayFurnaceRoarAudio() {
        furnaceRoarAudio.PlayAll();
        AssetManager.CameraBehaviour.CameraShakeAngular(cameraShakeRoar);
    }

}
