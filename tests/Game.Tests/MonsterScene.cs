using StandIn;
using UnityEngine;
using UnityEngine.AI;

namespace Game.Tests
{
    /// <summary>
    /// Monsters and companions as a level holds them: a NavMeshAgent body with AgentLocomotion and a
    /// behaviour, an "Eye" child to look from, and waypoint objects for its route.
    /// </summary>
    public static class MonsterScene
    {
        public static GameObject Point(string name, float x, float z)
        {
            var go = new GameObject(name);
            go.transform.position = new Vector3(x, 0f, z);
            return go;
        }

        /// <summary>An agent of behaviour T at (x, z), facing +z, on the given route; Awake runs after the fields are set.</summary>
        public static T Agent<T>(string name, float x, float z, GameObject[] path, System.Action<T> setup = null, params System.Type[] components) where T : AgentCoreBehaviour
        {
            var go = new GameObject(name);
            go.SetActive(false);
            go.transform.position = new Vector3(x, 0f, z);
            go.AddComponent<NavMeshAgent>();
            var locomotion = go.AddComponent<AgentLocomotion>();
            if (path != null)
            {
                locomotion.path.AddRange(path);
            }
            foreach (var type in components)
            {
                go.AddComponent(type);
            }
            var eye = Scene.Object("Eye", go.transform);
            eye.transform.localPosition = new Vector3(0f, 1f, 0f);
            var behaviour = go.AddComponent<T>();
            behaviour.raycastFromPosition = eye;
            setup?.Invoke(behaviour);
            go.SetActive(true);
            return behaviour;
        }

        /// <summary>
        /// The hub teddy: a walking body (rigidbody, collider, NavMeshAgent, Animator, AgentLocomotion, AgentMecanimTeddy);
        /// its animator's controller turns on the spot on "Turn" and enters the custom states its scripts ask for by CustomID.
        /// </summary>
        public static AgentMecanimTeddy Teddy(float x, float z, bool active = true)
        {
            var go = new GameObject("Teddy");
            go.SetActive(false);
            go.transform.position = new Vector3(x, 0f, z);
            go.AddComponent<Rigidbody>().isKinematic = true;
            var capsule = go.AddComponent<CapsuleCollider>();
            capsule.height = 0.5f;
            capsule.radius = 0.15f;
            capsule.center = new Vector3(0f, 0.25f, 0f);
            go.AddComponent<NavMeshAgent>();
            var animator = go.AddComponent<Animator>();
            Driver.AddAnimatorState(animator, "Movement.TurnOnSpot", 1f, "Turn");
            Driver.AddAnimatorState(animator, "Climb.Teddy_Climbing", 2f, "CustomID", (int)AgentMecanimTeddy.CustomState.Climb);
            Driver.AddAnimatorState(animator, "WashingMachineStart.Teddy_CrawlOutOfWasherStart", 1f, "CustomID", (int)AgentMecanimTeddy.CustomState.WashingMachineStart);
            Driver.AddAnimatorState(animator, "WashingMachine.Teddy_CrawlOutOfWasher", 3f, "CustomID", (int)AgentMecanimTeddy.CustomState.WashingMachine);
            Driver.AddAnimatorState(animator, "PickUpObject.Teddy_PickUpObject", 4f, "CustomID", (int)AgentMecanimTeddy.CustomState.PickUpObject);
            Driver.AddAnimatorState(animator, "TalkGenericEager.Teddy_GenericTalkEager", 1.5f, "CustomID", (int)AgentMecanimTeddy.CustomState.TalkGenericEager);
            go.AddComponent<AgentLocomotion>().stoppingDistance = 0.3f;
            var teddy = go.AddComponent<AgentMecanimTeddy>();
            go.SetActive(active);
            return teddy;
        }
    }
}
