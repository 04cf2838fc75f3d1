/*
 * Watches for the Animation's default clip to become clip. It then waits that clip's length, moves
 * this object onto obj's X and Z while keeping its own Y, and plays nextClip. Pressing E sets the
 * time scale to 0.1.
 */
using System.Collections;
using UnityEngine;

public class SetPositionOnAnimationFinished : MonoBehaviour {
	[SerializeField] private GameObject obj;
    [SerializeField] private AnimationClip clip;
    [SerializeField] private AnimationClip nextClip;
    private Animation anim;
    public bool playOnFinished = true;

    void Start() {
        anim = gameObject.GetComponent<Animation>();
	}
	
	void Update () {
        // playOnFinished is cleared inside the coroutine before it waits, so the move is scheduled
        // only once.
        if (anim.clip == clip && playOnFinished) {
            StartCoroutine(MovePosition());
        }

        if (Input.GetKeyDown(KeyCode.E)) {
            Time.timeScale = 0.1f;
        }
    }

    IEnumerator MovePosition() {
        playOnFinished = false;
		// WaitForSeconds uses scaled time, so after E sets the time scale to 0.1 the wait lasts
		// ten times longer.
		yield return new WaitForSeconds(anim.clip.length);
        this.gameObject.transform.position = new Vector3(obj.transform.position.x, this.gameObject.transform.position.y, obj.transform.position.z);
        anim.Play(nextClip.name);
    }
}
