using StandIn;
using UnityEngine;
using UnityEngine.AI;
using Xunit;
using Xunit.Abstractions;

namespace Game.Tests
{
    public class W10Scratch : EngineTest
    {
        readonly ITestOutputHelper o;
        public W10Scratch(ITestOutputHelper o) { this.o = o; }

        [Fact]
        public void Smoke()
        {
            var r = PlayerRig.Build();
            MonsterScene.Health(r);
            r.Player.transform.position = new Vector3(-3f, 0f, 2.9f);
            // Hellge with legacy animations
            var h = Scene.Object("Hellge");
            h.SetActive(false);
            h.transform.position = new Vector3(5f, 0f, 0f);
            var an = h.AddComponent<Animation>();
            foreach (var n in new[] { "idle", "walk", "run" }) an.AddClip(PlayerRig.Clip(n, 1f), n);
            h.AddComponent<NavMeshAgent>();
            var aa = h.AddComponent<AgentAnimations>();
            aa.idle.animationClip = "idle"; aa.walk.animationClip = "walk"; aa.run.animationClip = "run";
            h.SetActive(true);
            // Hyda agent
            var hy = MonsterScene.Agent<AgentBehaviourHyda>("Hyda", -3f, 0f, new[] { MonsterScene.Point("W", -3f, 0f) }, x => { x.targets.Add(r.Body); x.Set("audioSources", System.Activator.CreateInstance(typeof(AgentBehaviourHyda).GetNestedType("PlayerAudioSources", System.Reflection.BindingFlags.NonPublic))); x.GetComponent<AgentLocomotion>().shouldLoop = true; }, typeof(Animator), typeof(AgentMecanimHyda));
            Driver.Step(2);
            h.GetComponent<NavMeshAgent>().SetDestination(new Vector3(5f, 0f, 5f));
            for (int i = 0; i < 16; i++) { Driver.Run(0.25f); o.WriteLine($"{Time.time:F2} hellge {h.transform.position} playing walk {an.IsPlaying("walk")} run {an.IsPlaying("run")} idle {an.IsPlaying("idle")} | hyda {hy.transform.position} tgt {hy.target} hp {r.Player.GetComponent<CharacterCameraFX>().GetHealth()} dead {SpawnManager.IsDead}"); }
            foreach (var l in Driver.Log) o.WriteLine(l);
        }
    }
}
