/*
 * Trips trigger zones of several kinds by moving the player or a rigidbody into and out of them,
 * then checks what each zone changed. SwitchZone builds a TriggerGameObjects zone by setting its
 * fields through Set: a new state parsed by name, either once-only or acting on exit too, one
 * target object and the extra rigidbodies allowed to trip it. Beyond that, the tests cover
 * animation, message, door, sound and force zones, which bodies trip a zone, switching off on
 * exit, once-only zones with Revert, and a player whose colliders leave a zone at different times.
 */
using System.Collections.Generic;
using StandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class J23_TriggerTests : EngineTest
    {
        static readonly Vector3 ZoneSize = new Vector3(2f, 2f, 2f);

        /// <summary>
        /// Targets start off so that a zone set to switch them on has a visible effect.
        /// </summary>
        static GameObject Inactive(string name)
        {
            var go = new GameObject(name);
            go.SetActive(false);
            return go;
        }

        static TriggerGameObjects SwitchZone(Vector3 at, GameObject target, params Rigidbody[] activators)
        {
            // The default zone switches its target on, acts once and has no listed activators, so
            // it responds to the player.
            return SwitchZone(at, target, "On", true, activators);
        }

        static TriggerGameObjects SwitchZone(Vector3 at, GameObject target, string state, bool once, params Rigidbody[] activators)
        {
            var zone = InteractionScene.Zone<TriggerGameObjects>("Switch zone", at, ZoneSize);
            // The enum type of newState is taken from its current value, so state names such as
            // "On", "On_Off" or "Toggle" can be parsed here.
            zone.Set("newState", System.Enum.Parse(zone.Get("newState").GetType(), state));
            // The helper always sets the two flags opposite each other: a once-only zone never
            // acts on exit, and a repeating zone always does.
            zone.Set("toggleOnce", once).Set("onTriggerExit", !once);
            zone.Set("objectsToAffect", new List<GameObject> { target });
            // The tests expect a zone with listed bodies to ignore the player and respond only to
            // those bodies, and a zone with an empty list to respond to the player.
            zone.Set("activationObjects", new List<Rigidbody>(activators));
            zone.gameObject.SetActive(true);
            return zone;
        }

        [Fact]
        public void PlayerEnteringAZoneSwitchesItsObjectsOn()
        {
            var player = InteractionScene.PlainPlayer(Vector3.zero);
            var lamp = Inactive("Lamp");
            SwitchZone(new Vector3(4f, 1f, 0f), lamp);
            Driver.Step(2);
            Assert.False(lamp.activeSelf);

            InteractionScene.MoveTo(player, new Vector3(4f, 0.5f, 0f));

            Assert.True(lamp.activeSelf);
        }

        [Fact]
        public void EachKindOfZoneActsWhenThePlayerWalksIn()
        {
            // An audio manager that knows the creak sound used by the sound zone's source, set up
            // before any source is made.
            AudioScene.Manager("Effects/Doors/Creak=creak1");
            var player = InteractionScene.PlainPlayer(Vector3.zero);

            // An animation zone: the clip plays, and the clip's event switches the ghost on.
            var ghost = Inactive("Ghost");
            var animated = Inactive("Wardrobe");
            var clip = PlayerRig.Clip("Wardrobe_Open", 1f);
            var animation = animated.AddComponent<Animation>();
            animation.AddClip(clip, clip.name);
            animation.clip = clip;
            var events = animated.AddComponent<AnimationEvents>();
            // The event at 0.5 s of the 1 s clip activates the ghost, so the ghost is still off
            // when the clip starts and is on after 0.6 s.
            events.gameobjectToggleEvents.Add(new AnimationEvents.GameObjectToggle { gameobject = ghost, time = 0.5f, playMode = AnimationEvents.AmbiencePlayerMode.Activate });
            animated.SetActive(true);
            var animationZone = InteractionScene.Zone<TriggerAnimation>("Animation zone", new Vector3(3f, 1f, 0f), ZoneSize);
            animationZone.Set("animationComponent", new[] { animation }).Set("animationToPlay", clip);
            animationZone.gameObject.SetActive(true);

            // A message zone.
            var target = Scene.Add<MessageTarget>("Event01");
            var messageZone = InteractionScene.Zone<TriggerAndSendMessage>("Message zone", new Vector3(6f, 1f, 0f), ZoneSize);
            messageZone.target = target.gameObject;
            // With sendTriggerName set, the test expects the zone's own name to follow the message
            // that the target receives.
            messageZone.sendTriggerName = true;
            messageZone.gameObject.SetActive(true);

            // A door zone: the door gets a push for a second.
            var door = Scene.Add<Rigidbody>("Door");
            door.useGravity = false;
            door.transform.position = new Vector3(9f, 1f, 3f);
            var doorZone = InteractionScene.Zone<TriggerForceDoorOpen>("Door zone", new Vector3(9f, 1f, 0f), ZoneSize);
            // A torque about y for one second; half a second after the player enters, the door
            // should still be spinning in the positive direction about y.
            doorZone.Set("door", door.gameObject.AddComponent<DoorBehaviour>()).Set("torque", new Vector3(0f, 2f, 0f)).Set("time", 1f);
            doorZone.gameObject.SetActive(true);

            // A sound zone.
            var creak = AudioScene.Source("Creak", AudioType.Effect, "Effects/Doors/Creak");
            var soundZone = InteractionScene.Zone<TriggerPlayerAudioSource>("Sound zone", new Vector3(12f, 1f, 0f), ZoneSize);
            soundZone.Set("sources", new List<PlayerAudioSource> { creak });
            soundZone.gameObject.SetActive(true);

            // A force zone pushes a crate that slides into it.
            var crate = Scene.Add<Rigidbody>("Crate");
            crate.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.4f, 0.4f, 0.4f);
            crate.useGravity = false;
            crate.transform.position = new Vector3(15f, 1f, -3f);
            // Moving along z at 2 units a second from z = -3, the crate has entered the force zone
            // by the last run, and the zone's push must raise its speed above 3.
            crate.velocity = new Vector3(0f, 0f, 2f);
            var forceZone = InteractionScene.Zone<TriggerAddForce>("Force zone", new Vector3(15f, 1f, 0f), ZoneSize);
            forceZone.Set("force", new Vector3(0f, 0f, 5f));
            forceZone.gameObject.SetActive(true);
            Driver.Step(2);

            InteractionScene.MoveTo(player, new Vector3(3f, 0.5f, 0f));
            Assert.True(animation.IsPlaying("Wardrobe_Open"));
            Assert.False(ghost.activeSelf);
            Driver.Run(0.6f);
            Assert.True(ghost.activeSelf);

            InteractionScene.MoveTo(player, new Vector3(6f, 0.5f, 0f));
            Assert.Equal(new[] { "ContinueEvent01 Message zone" }, target.Received);

            InteractionScene.MoveTo(player, new Vector3(9f, 0.5f, 0f));
            Driver.Run(0.5f);
            Assert.True(door.angularVelocity.y > 0f);

            // The sound must not already be playing, so the later true can only come from the
            // zone.
            Assert.False(creak.AreAnyonePlaying());
            InteractionScene.MoveTo(player, new Vector3(12f, 0.5f, 0f));
            Assert.True(creak.AreAnyonePlaying());

            Driver.Run(1.5f);
            Assert.True(crate.velocity.z > 3f);
        }

        [Fact]
        public void OnlyThePlayerOrAListedBodyTripsAZone()
        {
            var player = InteractionScene.PlainPlayer(Vector3.zero);
            var ball = Scene.Add<Rigidbody>("Ball");
            ball.isKinematic = true;
            ball.gameObject.AddComponent<SphereCollider>().radius = 0.2f;
            var crate = Scene.Add<Rigidbody>("Crate");
            crate.isKinematic = true;
            crate.gameObject.AddComponent<BoxCollider>();
            var lamp = Inactive("Lamp");
            var gate = Inactive("Gate");
            SwitchZone(new Vector3(4f, 1f, 0f), lamp);
            SwitchZone(new Vector3(8f, 1f, 0f), gate, crate);
            Driver.Step(2);

            // The ball is not listed, so it trips neither zone, and the player at x = 8 doesn't
            // trip the gate zone because that zone lists only the crate.
            InteractionScene.MoveTo(ball, new Vector3(4f, 1f, 0f));
            InteractionScene.MoveTo(ball, new Vector3(8f, 1f, 0f));
            InteractionScene.MoveTo(player, new Vector3(8f, 0.5f, 0f));
            Assert.False(lamp.activeSelf);
            Assert.False(gate.activeSelf);

            InteractionScene.MoveTo(crate, new Vector3(8f, 1f, 0f));
            Assert.True(gate.activeSelf);
        }

        [Fact]
        public void AListedBodyLeavingAnOnOffZoneSwitchesItsObjectsOffAgain()
        {
            var player = InteractionScene.PlainPlayer(Vector3.zero);
            var crate = Scene.Add<Rigidbody>("Crate");
            crate.isKinematic = true;
            crate.gameObject.AddComponent<BoxCollider>();
            var lamp = Inactive("Lamp");
            var fan = Scene.Add<MessageTarget>("Fan");
            fan.enabled = false;
            // With On_Off and not once-only, entering switches the targets on and leaving switches
            // them off again.
            var zone = SwitchZone(new Vector3(8f, 1f, 0f), lamp, "On_Off", false, crate);
            // The zone also enables and disables listed behaviours; the fan starts disabled so
            // that both changes show.
            zone.Set("monoBehavioursToAffect", new List<MonoBehaviour> { fan });
            Driver.Step(2);

            InteractionScene.MoveTo(crate, new Vector3(8f, 1f, 0f));
            Assert.True(lamp.activeSelf);
            Assert.True(fan.enabled);

            // Moving 6 units along z takes the crate out of the zone, which counts as an exit.
            InteractionScene.MoveTo(crate, new Vector3(8f, 1f, 6f));
            Assert.False(lamp.activeSelf);
            Assert.False(fan.enabled);
        }

        [Fact]
        public void AOnceOnlyZoneActsOnTheFirstEntryUntilItIsReverted()
        {
            var player = InteractionScene.PlainPlayer(Vector3.zero);
            var lamp = Inactive("Lamp");
            // A once-only toggle: the first entry flips the lamp on and the second entry is
            // ignored, so the lamp stays on.
            var zone = SwitchZone(new Vector3(4f, 1f, 0f), lamp, "Toggle", true);
            Driver.Step(2);

            InteractionScene.MoveTo(player, new Vector3(4f, 0.5f, 0f));
            InteractionScene.MoveTo(player, Vector3.zero);
            InteractionScene.MoveTo(player, new Vector3(4f, 0.5f, 0f));
            Assert.True(lamp.activeSelf);

            InteractionScene.MoveTo(player, Vector3.zero);
            // Revert rearms the zone, so the next entry toggles the lamp again, this time off.
            zone.Revert();
            InteractionScene.MoveTo(player, new Vector3(4f, 0.5f, 0f));
            Assert.False(lamp.activeSelf);
        }

        [Fact]
        public void TheZoneLetsThePlayerGoOnlyWhenItsLastColliderLeaves()
        {
            var player = InteractionScene.PlainPlayer(Vector3.zero);
            // A second collider under the player, 1 unit further along x, so the player's
            // colliders leave the zone at different times.
            var feet = Scene.Object("Feet", player.transform);
            feet.transform.localPosition = new Vector3(1f, 0.1f, 0f);
            feet.AddComponent<SphereCollider>().radius = 0.1f;
            var lamp = Inactive("Lamp");
            SwitchZone(new Vector3(4f, 1f, 0f), lamp, "On_Off", false);
            Driver.Step(2);

            // At x = 3.5 both the body and the feet, at x = 4.5, are inside the zone.
            InteractionScene.MoveTo(player, new Vector3(3.5f, 0.5f, 0f));
            Assert.True(lamp.activeSelf);
            // The body has left the zone, the feet are still in it.
            InteractionScene.MoveTo(player, new Vector3(2f, 0.5f, 0f));
            Assert.True(lamp.activeSelf);
            // Now the feet are at x = 2 and outside too, so the last collider has left and the
            // lamp goes off.
            InteractionScene.MoveTo(player, new Vector3(1f, 0.5f, 0f));
            Assert.False(lamp.activeSelf);
        }
    }
}
