using UnityEngine;

public class StairsEvent : MonoBehaviour {
    float percent;
    void Start () {
	}
	
	// Update is called once per frame
	void Update ()
	{
	    // Grows by 0.5 each frame, independent of frame time.
	    percent += 0.5f;
        iTween.PutOnPath( AssetManager.Player ,iTweenPath.GetPath("UpperStairs"), percent);
    }
}
