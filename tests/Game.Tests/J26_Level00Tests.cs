using StandIn;
using UnityEngine;
using UnityEngine.AI;
using Xunit;

namespace Game.Tests
{
    public class J26_Level00Tests : EngineTest
    {
        PlayerRig rig;
        Rigidbody gift;
        GameObject toppledGift;
        DoorBehaviour lid;
        Level00_TeddyChest chest;
        AgentMecanimTeddy teddy;
        AmbiencePlayer teddyAmbience;
        GameObject laughTrigger;

        /// <summary>The kid room: the gift's two zones, the locked teddy chest and the teddy in it.</summary>
        void KidRoom()
        {
            rig = EarlyLevelsScene.Level("Level00");
            gift = InteractionScene.Prop("Gift", new Vector3(2f, 0.2f, 3f), Vector3.one * 0.3f);
            var shake = EarlyLevelsScene.Zone<Level00_GiftShake>("Gift shake", new Vector3(0f, 1f, 3f));
            shake.Set("teddyGift", gift).Set("audioCalmAmbient", EarlyLevelsScene.Sound("Calm")).Set("audioTeddyGift", EarlyLevelsScene.Sound("Gift"));
            shake.gameObject.SetActive(true);

            toppledGift = EarlyLevelsScene.Inactive("Gift toppled");
            var topple = EarlyLevelsScene.Zone<Level00_GiftTopple>("Gift topple", new Vector3(0f, 1f, 6f));
            topple.Set("gameobjectsToEnable", new[] { toppledGift }).Set("gameobjectsToDisable", new[] { gift.gameObject });
            topple.Set("audioGiftTopple", EarlyLevelsScene.Sound("Topple"));
            topple.gameObject.SetActive(true);

            lid = EarlyLevelsScene.Door("Chest lid", new Vector3(-3f, 0.5f, 6f), lockedWithKey: true);
            teddy = MonsterScene.Teddy(-3f, 6f);
            teddy.gameObject.AddComponent<MotherHeadLook>();
            var follow = Scene.Add<LevelHub_TeddyFollow>("Teddy follow");
            follow.teddyRB = teddy.GetComponent<Rigidbody>();
            follow.teddyLocomotion = teddy.GetComponent<AgentLocomotion>();
            follow.teddyBackMesh = Scene.Object("Teddy back", rig.Player.transform).AddComponent<SkinnedMeshRenderer>();
            var closet = EarlyLevelsScene.Zone<Level00_ScaryCloset>("Scary closet", new Vector3(10f, 1f, 0f));
            closet.gameObject.SetActive(true);
            laughTrigger = Scene.Object("Teddy laugh trigger");
            teddyAmbience = EarlyLevelsScene.Ambience("Teddy ambience", false);

            var go = EarlyLevelsScene.Inactive("Teddy chest event");
            chest = go.AddComponent<Level00_TeddyChest>();
            chest.Set("copyTransformTarget", toppledGift.transform).Set("chestLid", lid).Set("scaryClosetEvent", closet);
            chest.Set("teddyRB", follow.teddyRB).Set("teddymecanim", teddy).Set("teddynav", teddy.GetComponent<NavMeshAgent>());
            chest.Set("teddyLocomotion", follow.teddyLocomotion).Set("teddyfollow", follow).Set("teddyLaughFromChestTrigger", laughTrigger);
            foreach (var sound in new[] { "chestUnlock", "audioHint", "audioMinor", "audioMajor" })
            {
                chest.Set(sound, EarlyLevelsScene.Sound(sound));
            }
            chest.Set("ambTeddy", teddyAmbience).Set("ambRoom", EarlyLevelsScene.Ambience("Room ambience", true));
            go.SetActive(true);
            Driver.Step(2);
        }

        void OpenLid()
        {
            lid.transform.rotation = Quaternion.Euler(-40f, 0f, 0f);
            Driver.Step(2);
        }

        [Fact]
        public void TheGiftShakesAndTopplesThenTheChestUnlocksAndOpeningItFindsTheTeddy()
        {
            KidRoom();
            Assert.False(teddy.gameObject.activeSelf);
            Assert.False(laughTrigger.activeSelf);

            EarlyLevelsScene.WalkTo(rig, new Vector3(0f, 0f, 3f));
            Driver.Run(3f);
            Assert.Equal(0.2f, gift.position.y, 3);
            Driver.Run(1f);
            Assert.True(gift.position.y > 0.3f, "the gift hops");

            EarlyLevelsScene.WalkTo(rig, new Vector3(0f, 0f, 6f));
            Driver.Step(2);
            Assert.True(toppledGift.activeSelf);
            Assert.False(gift.gameObject.activeSelf);
            Assert.False(lid.IsLockedWithKey);
            Assert.False(lid.GetComponent<Rigidbody>().isKinematic);
            Assert.True(teddy.gameObject.activeSelf);
            Assert.True(laughTrigger.activeSelf);
            Assert.False(chest.foundTeddy);

            OpenLid();
            Assert.True(chest.foundTeddy);
            Assert.True(teddyAmbience.IsActive);
            Assert.Equal(0.5f, teddy.GetComponent<CapsuleCollider>().height);
            System.Console.WriteLine(string.Join("\n", Driver.Log));
        }

        [Fact]
        public void TheChestOpenedBeforeTheGiftFellFindsNoTeddy()
        {
            KidRoom();
            OpenLid();
            Driver.Run(1f);
            Assert.False(chest.giftChecked);
            Assert.False(chest.foundTeddy);
            Assert.False(teddyAmbience.IsActive);
            Assert.False(teddy.gameObject.activeSelf);
        }
    }
}
