using StandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class J39_PropsTests : EngineTest
    {
        // A box with a body (kinematic unless said), built inactive so the caller adds its components first.
        static GameObject Box(string name, Vector3 at, bool kinematic = true, Transform parent = null)
        {
            var go = Scene.Object(name, parent);
            if (parent == null)
            {
                go.SetActive(false);
            }
            go.transform.position = at;
            go.AddComponent<BoxCollider>().size = Vector3.one * 0.5f;
            var body = go.AddComponent<Rigidbody>();
            body.isKinematic = kinematic;
            body.useGravity = false;
            return go;
        }

        // A ball flying toward -z at the given speed, starting 1.5 in front of the target.
        static Rigidbody Ball(string name, Vector3 target, float speed)
        {
            var ball = Box(name, target + new Vector3(0f, 0f, 1.5f), false);
            ball.SetActive(true);
            var body = ball.GetComponent<Rigidbody>();
            body.velocity = new Vector3(0f, 0f, -speed);
            return body;
        }

        // A vase of two loose pieces (kinematic, colliders off until it breaks).
        static BreakObject Vase(string name, Vector3 at, params Collider[] onlyAgainst)
        {
            var vase = Box(name, at);
            for (int i = 0; i < 2; i++)
            {
                Box("Piece" + i, at, true, vase.transform).GetComponent<Collider>().enabled = false;
            }
            var breaks = vase.AddComponent<BreakObject>();
            breaks.Set("onlyBreakAgainstColliders", onlyAgainst);
            vase.SetActive(true);
            return breaks;
        }

        static bool Broken(BreakObject vase)
        {
            return !vase.GetComponent<Collider>().enabled;
        }

        // Job: a vase hit past its force breaks: its pieces fall free and are gone after their time; a timed
        // object is destroyed after its time; a clock's hand ticks and a pendulum swings.
        [Fact]
        public void PropsBreakExpireAndTurn()
        {
            var vase = Vase("Vase", Vector3.zero);
            var piece = vase.transform.GetChild(0).gameObject;
            Ball("Ball", Vector3.zero, 6f);
            var smoke = Scene.Add<TimedDestroy>("Smoke");
            smoke.timeToLiveSeconds = 1.5f;
            var hand = Scene.Object("SecondHand", Scene.Object("Clock").transform).transform;
            hand.parent.gameObject.SetActive(false);
            hand.parent.gameObject.AddComponent<AnalogClockAnimator>().Set("seconds", hand);
            hand.parent.gameObject.SetActive(true);
            var pendulum = Scene.Object("Pendulum");
            pendulum.transform.position = new Vector3(5f, 0f, 0f);
            pendulum.AddComponent<SinusRotation>();

            Driver.Run(0.3f);
            Assert.True(Broken(vase));
            Assert.False(piece.GetComponent<Rigidbody>().isKinematic);
            Assert.True(piece.GetComponent<Collider>().enabled);
            Assert.True(vase.GetComponent<Rigidbody>().isKinematic);
            Assert.NotEqual(new Vector3(5f, 0f, 0f), pendulum.transform.position);

            Driver.Run(1.3f);
            Assert.True(smoke == null);
            Assert.True(piece != null);
            Assert.InRange(hand.localEulerAngles.z, 11.9f, 12.1f);
            Driver.Run(0.6f);
            Assert.True(piece == null);
        }

        // A hit below its force, from a collider outside its list, or after it broke, breaks nothing.
        [Fact]
        public void SlowHitsAndUnlistedCollidersLeaveItWhole()
        {
            var slow = Vase("SlowVase", Vector3.zero);
            Ball("SlowBall", Vector3.zero, 2.9f);
            var other = Box("Hammer", new Vector3(0f, 10f, 0f));
            other.SetActive(true);
            var picky = Vase("PickyVase", new Vector3(3f, 0f, 0f), other.GetComponent<Collider>());
            Ball("FastBall", new Vector3(3f, 0f, 0f), 6f);
            Driver.Run(1f);
            Assert.False(Broken(slow));
            Assert.False(Broken(picky));
        }

        // Each hit wears the durability down by the bodies' squared speeds (other ×2, own ×10); below zero the
        // object hands physics to its parts and loses its own body.
        [Fact]
        public void DurabilityWearsDownUntilItBreaks()
        {
            var crate = Box("Crate", Vector3.zero);
            var part = Box("Plank", Vector3.zero, true, crate.transform);
            part.GetComponent<Collider>().enabled = false;
            var breakable = crate.AddComponent<MakeBreakable>();
            breakable.durability = 60f;
            crate.SetActive(true);
            Ball("FirstBall", Vector3.zero, 5f);
            Driver.Run(1f);
            Assert.Equal(10f, breakable.durability, 3);
            Assert.NotNull(crate.GetComponent<Rigidbody>());

            Ball("SecondBall", Vector3.zero, 5f);
            Driver.Run(1f);
            Assert.Null(crate.GetComponent<Rigidbody>());
            Assert.False(part.GetComponent<Rigidbody>().isKinematic);
            Assert.True(part.GetComponent<Collider>().enabled);
            Assert.NotNull(part.GetComponent<DeactivateOnSleep>());
        }

        // A timed object counts its life from its latest enable; an object destroyed on collision goes only
        // when one of its affectors hits it.
        [Fact]
        public void TimedLifeRestartsOnEnableAndOnlyAffectorsDestroy()
        {
            var smoke = Scene.Add<TimedDestroy>("Smoke");
            smoke.timeToLiveSeconds = 1f;
            Driver.Run(0.8f);
            smoke.gameObject.SetActive(false);
            Driver.Run(1f);
            smoke.gameObject.SetActive(true);
            Driver.Run(0.8f);
            Assert.True(smoke != null);
            Driver.Run(0.4f);
            Assert.True(smoke == null);

            var snowman = Box("Snowman", Vector3.zero);
            var target = Box("Target", new Vector3(3f, 0f, 0f));
            var ball = Ball("Snowball", Vector3.zero, 5f);
            Ball("Stone", new Vector3(3f, 0f, 0f), 5f);
            snowman.AddComponent<DestroyOnCollision>().Set("affectors", new[] { ball });
            target.AddComponent<DestroyOnCollision>().Set("affectors", new[] { ball });
            snowman.SetActive(true);
            target.SetActive(true);
            Driver.Run(1f);
            Assert.True(snowman == null);
            Assert.True(target != null);
        }

        // A frozen body thaws only when a listed body hits it, and freezes again once slow after the grace time.
        [Fact]
        public void OnlyListedBodiesThawAFrozenBody()
        {
            var ball = Ball("Ball", Vector3.zero, 5f);
            var thawing = Box("Icicle", Vector3.zero, false);
            thawing.AddComponent<UnKinematicOnCollision>().Set("objectsCanAffect", new[] { ball });
            var stays = Box("Stalactite", new Vector3(3f, 0f, 0f), false);
            stays.AddComponent<UnKinematicOnCollision>().Set("objectsCanAffect", new[] { ball });
            thawing.SetActive(true);
            stays.SetActive(true);
            Driver.Step();
            Assert.True(thawing.GetComponent<Rigidbody>().isKinematic);
            Ball("Stone", new Vector3(3f, 0f, 0f), 5f);

            var thawed = false;
            for (int i = 0; i < 30 && !thawed; i++)
            {
                Driver.Step();
                thawed = !thawing.GetComponent<Rigidbody>().isKinematic;
            }
            Assert.True(thawed);
            Driver.Run(0.5f);
            Assert.True(thawing.GetComponent<Rigidbody>().isKinematic);
            Assert.True(stays.GetComponent<Rigidbody>().isKinematic);
        }

        // The manager gives each point and spot light an occluder at the start; a light is lit only while the
        // player's camera has its occluder in view.
        [Fact]
        public void LightsAreLitOnlyWhileTheirOccludersAreInView()
        {
            var player = InteractionScene.PlainPlayer(Vector3.zero);
            var lamp = Scene.Add<Light>("Lamp");
            lamp.transform.position = new Vector3(0f, 1f, 10f);
            lamp.range = 2f;
            var spot = Scene.Add<Light>("Spot");
            spot.type = LightType.Spot;
            spot.transform.position = new Vector3(0f, 1f, -10f);
            GameObject Occluder(string name)
            {
                var prefab = Scene.Object(name);
                prefab.transform.position = new Vector3(0f, -500f, 0f);
                prefab.AddComponent<MeshRenderer>();
                prefab.AddComponent<LightOcclusion>();
                return prefab;
            }
            var manager = Scene.Add<LightOcclusionManager>("LightOcclusionManager");
            manager.LightOcclusionMeshPrefab = Occluder("Light occluder mesh prefab");
            manager.LightOcclusionBoxPrefab = Occluder("Light occluder box prefab");
            Driver.Step(2);
            Assert.True(lamp.enabled);

            player.transform.Rotate(Vector3.up, 180f);
            Driver.Step();
            Assert.False(lamp.enabled);
            Assert.True(spot.enabled);

            player.transform.Rotate(Vector3.up, 180f);
            Driver.Step();
            Assert.True(lamp.enabled);
            Assert.False(spot.enabled);
        }

        // A flower lights when the player comes near, and lets the flowers within its light's range light from
        // farther away.
        [Fact]
        public void ALitFlowerBoostsItsNeighbours()
        {
            var player = InteractionScene.PlainPlayer(Vector3.zero);
            Light Flower(string name, float z)
            {
                var flower = Scene.Object(name);
                flower.SetActive(false);
                flower.transform.position = new Vector3(0f, 0f, z);
                flower.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Standard"));
                var light = Scene.Add<Light>("Light", flower.transform);
                light.range = 4f;
                flower.AddComponent<FlowerOmniLight>();
                flower.SetActive(true);
                return light;
            }
            var near = Flower("NearFlower", 3f);
            var far = Flower("FarFlower", 6.5f);
            Driver.Run(0.2f);
            InteractionScene.MoveTo(player, new Vector3(0f, 0f, 1.5f));
            Assert.True(near.enabled);
            Assert.True(far.transform.parent.GetComponent<FlowerOmniLight>().Boosted);

            InteractionScene.MoveTo(player, new Vector3(0f, 0f, 3f));
            Driver.Run(0.5f);
            Assert.True(far.enabled);
        }
    }
}
