using UnityEngine;

public class StairsEvent : MonoBehaviour {
    float percent;
    void Start () {
	}
	
	// Update is called once per frame
	void Update ()
	{
	    // Grows by 0.5 per second, scaled by frame time, up to the end of the path.
	    percent = Mathf.Min(percent + 0.5f * Time.deltaTime, 1f);
        iTween.PutOnPath( AssetManager.Player ,iTweenPath.GetPath("UpperStairs"), percent);
    }
}
