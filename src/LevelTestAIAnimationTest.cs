/*
 * Test script for the mom agent. With momSetPath, MomAI walks path1, plays the Mom_Huk clip while
 * the agent is paused, walks path2, plays the clip again, then walks path3. With momRandomPath,
 * MomRandomAI walks a random entry of paths, plays the clip and restarts itself indefinitely. If
 * both flags are set, both coroutines drive the same agent.
 */
using UnityEngine;
using System.Collections;

public class LevelTestAIAnimationTest: MonoBehaviour {

    public GameObject mom;
    public GameObject path1;
    public GameObject path2;
    public GameObject path3;
    GameObject clearPath;

    public GameObject[] paths;

    public bool momSetPath;
    public bool momRandomPath;

    void Start( ) {
        if (momSetPath) {
            StartCoroutine(MomAI());
        }
        if (momRandomPath) {
            StartCoroutine(MomRandomAI());
        }
    }

    IEnumerator MomAI( ) {
        AgentLocomotion momLocomotion = mom.GetComponent<AgentLocomotion>();
        AgentCoreBehaviour momCore = mom.GetComponent<AgentCoreBehaviour>();
        momLocomotion.SetPath(path1);
        // Polls each frame until the locomotion reports the path is finished.
        while (!momLocomotion.IsFinished()) {
            yield return null;
        }

        momLocomotion.path.Clear();

        // Turns on the animation override and pauses the core for the length of the clip; both are
        // undone before path2.
        mom.GetComponent<AgentAnimations>().overrideAnimations = true;
        momCore.Pause();
        // Layer 2 puts the clip above lower layers; in the legacy Animation system, higher layers
        // take weight first.
        mom.GetComponent<Animation>()["Mom_Huk"].layer = 2;
        mom.GetComponent<Animation>().CrossFade("Mom_Huk", 0.8f);
        // Waits the full clip length; the 0.8-second cross-fade falls inside that time.
        yield return new WaitForSeconds(mom.GetComponent<Animation>()["Mom_Huk"].length);

        mom.GetComponent<AgentAnimations>().overrideAnimations = false;
        momCore.Continue();
        momLocomotion.SetPath(path2);
        while (!momLocomotion.IsFinished()) {
            yield return null;
        }

        mom.GetComponent<AgentAnimations>().overrideAnimations = true;
        momCore.Pause();
        mom.GetComponent<Animation>()["Mom_Huk"].layer = 2;
        mom.GetComponent<Animation>().CrossFade("Mom_Huk", 0.8f);
        yield return new WaitForSeconds(mom.GetComponent<Animation>()["Mom_Huk"].length);

        momLocomotion.SetPath(path3);
        while (!momLocomotion.IsFinished()) {
            yield return null;
        }
        Debug.Log("End of Test");

    }

    IEnumerator MomRandomAI( ) {
        AgentLocomotion momLocomotion = mom.GetComponent<AgentLocomotion>();
        AgentCoreBehaviour momCore = mom.GetComponent<AgentCoreBehaviour>();

        mom.GetComponent<AgentAnimations>().overrideAnimations = false;
        momCore.Continue();
        // Random.Range with ints excludes the upper bound, so any index can be picked. An empty
        // paths array makes the indexing throw.
        momLocomotion.SetPath(paths[Random.Range(0, paths.Length)]);
        while (!momLocomotion.IsFinished()) {
            yield return null;
        }

        mom.GetComponent<AgentAnimations>().overrideAnimations = true;
        momCore.Pause();
        // PlayMode.StopAll stops every other clip on the component, not just those on the same
        // layer.
        mom.GetComponent<Animation>().CrossFade("Mom_Huk", 0.8f, PlayMode.StopAll);
        Debug.Log((mom.GetComponent<Animation>()).enabled);
        yield return new WaitForSeconds(mom.GetComponent<Animation>()["Mom_Huk"].length);

        // Restarts by name, so each round picks a new random path independently and the same path
        // can repeat.
        StartCoroutine("MomRandomAI");
    }

    void Update( ) {

    }
}
