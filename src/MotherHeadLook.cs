/*
 * Points the Animator's look-at IK at a target on each IK pass, using weights set in the
 * inspector. The target can be taken from the main camera on enable. FadeHeadWeightTo starts a
 * gradual fade of the head weight that Update advances each frame. OnAnimatorIK runs only on
 * Animator layers with IK Pass enabled.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class MotherHeadLook : MonoBehaviour {
    public Transform target;

    [SerializeField] private bool _targetPlayerOnStart = false;

    [SerializeField] float fadeSpeed = 2.0f;
    [SerializeField, Range(0,1)] private float totalWeight = 1.0f;
    [SerializeField, Range(0,1)] private float bodyWeight = 1.0f;
    [SerializeField, Range(0,1)] private float headWeight = 1.0f;
    [SerializeField, Range(0,1)] private float eyesWeight = 1.0f;
    [SerializeField, Range(0,1)] private float clampWeight = 1.0f;
    private float headWeightTarget = 1.0f;

    private bool fadeHeadWeight = false;
    private Animator animator;

    void OnEnable() {
        animator = GetComponent<Animator>();
        if (_targetPlayerOnStart) {
            target = AssetManager.MainCamera.transform;
        }
    }

    void Update() {
        if(fadeHeadWeight) {
            float headWeightDelta = headWeightTarget - headWeight;
            // Each frame covers fadeSpeed times deltaTime of the remaining gap: fading from 1 to 0
            // at 60 fps with speed 2, the first step gives about 0.967.
            headWeight += headWeightDelta * Time.deltaTime * fadeSpeed;
            // The fade stops within 0.01 of the target and leaves headWeight there rather than
            // snapping it.
            if(Obvaria.MathUtils.ApproximatelyEqual(headWeight, headWeightTarget, 0.01f)) {
                Debug.Log(string.Format("[{0}, {1}] Fade done", Time.frameCount, Time.time));
                fadeHeadWeight = false;
            }
        }
    }

    public void FadeHeadWeightTo(float headWeightTarget) {
        // Calling this mid-fade redirects the fade, starting from the current head weight.
        this.headWeightTarget = headWeightTarget;
        fadeHeadWeight = true;
    }

    void OnAnimatorIK(int layerIndex) {
        // Without a target, no look-at position or weights are set for this pass.
        if(target == null) {
            return;
        }
        animator.SetLookAtPosition(target.position);
        animator.SetLookAtWeight(totalWeight, bodyWeight, headWeight, eyesWeight, clampWeight);
    }
}
