/*
 * Adds an iTween camera fade overlay at scene start and fades it in one of four directions, after
 * delay seconds and over overTime seconds.
 */
using UnityEngine;

public class ScreenFader : MonoBehaviour {
	
	public enum dir { fromBlack, toBlack, fromWhite, toWhite };
	public dir fade;
	public  float delay = 0;
	public  float overTime = 1;

	
	// Use this for initialization
	void Start () {
	
		// The "from" cases start fully covered and clear to the scene. The "to" cases end fully
		// covered. CameraFadeAdd with no texture gives black, and CameraTexture builds a white
		// one.
		switch(fade) {
			case dir.fromBlack:
				iTween.CameraFadeAdd();
				iTween.CameraFadeFrom( iTween.Hash("amount",1.0f,"time",overTime,"delay",delay) );
			break;
			
			case dir.fromWhite:
				iTween.CameraFadeAdd(iTween.CameraTexture(Color.white));
				iTween.CameraFadeFrom( iTween.Hash("amount",1.0f,"time",overTime,"delay",delay) );
			break;
			
			case dir.toWhite:
				iTween.CameraFadeAdd(iTween.CameraTexture(Color.white));
				iTween.CameraFadeTo( iTween.Hash("amount",1.0f,"time",overTime,"delay",delay) );
			break;
			
			case dir.toBlack:
				iTween.CameraFadeAdd();
				iTween.CameraFadeTo( iTween.Hash("amount",1.0f,"time",overTime,"delay",delay) );
			break;
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
