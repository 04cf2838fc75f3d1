/*
 * Covers inventory items. Picking up a key adds it to Inventory.Items, shows it on the Tab wheel
 * and writes it into the saved profile, and a key door opens only while the right item is
 * selected. Build sets Level00 as the loaded level before spawning a player given the item kinds
 * in play. Click and Press step a few frames after the input. The first test resets the Driver
 * midway, starts a new session on the same data root and restores the item from disk.
 */
using System.IO;
using StandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class J19_InventoryTests : EngineTest
    {
        PlayerRig rig;

        void Build(params InventoryItem[] kinds)
        {
            Driver.LoadedLevel = "Level00";
            // kinds are the item kinds passed to the player's setup.
            rig = InteractionScene.Player(kinds);
        }

        static void Click(bool held)
        {
            Driver.SetMouseButton(0, held);
            Driver.Step(2);
        }

        static void Press(KeyCode key)
        {
            Driver.PressKey(key);
            // Steps three frames after the key press.
            Driver.Step(3);
        }

        static ClickableInventoryItem Key(Vector3 at, InventoryItem kind)
        {
            var body = InteractionScene.Prop("Moon key", at, new Vector3(0.2f, 0.2f, 0.05f));
            // Inactive while ClickableInventoryItem is added and given its kind and a default
            // camera shake, then activated.
            body.gameObject.SetActive(false);
            var item = body.gameObject.AddComponent<ClickableInventoryItem>();
            item.itemIdentifier = kind;
            item.Set("cameraShake", new CameraShake.CameraShakeData());
            body.gameObject.SetActive(true);
            return item;
        }

        [Fact]
        public void APickedUpKeyIsShownInTheInventoryAndKeptInTheProfile()
        {
            Build(InventoryItem.Level4MoonShapedKey);
            var key = Key(new Vector3(0f, 1.1f, 0.4f), InventoryItem.Level4MoonShapedKey);
            Driver.Step(2);

            Click(true);
            // A full click picks the key up: it enters the inventory and its object is
            // deactivated.
            Click(false);
            Assert.Equal(new[] { InventoryItem.Level4MoonShapedKey }, Inventory.Items);
            Assert.False(key.gameObject.activeSelf);

            Press(KeyCode.Tab);
            var wheel = rig.Player.GetComponent<InventoryVisualization>().root;
            Assert.True(wheel.gameObject.activeSelf);
            // Tab opens the wheel, whose first child is the clone of the key's model.
            Assert.Equal("Level4MoonShapedKey model(Clone)", wheel.GetChild(0).name);

            GameFileSerializer.SaveCurrentGame();
            // The save lands in persistentDataPath/Default/profile.json, and the file names the
            // key.
            Assert.Contains("Level4MoonShapedKey", File.ReadAllText(Path.Combine(Application.persistentDataPath, "Default", "profile.json")));

            // A new session: the level starts with an empty inventory and the profile fills it.
            Driver.Reset(DataRoot);
            Build(InventoryItem.Level4MoonShapedKey);
            Driver.Step(2);
            Assert.Empty(Inventory.Items);
            // The callback calls LoadGame(false) on the loaded profile, and 0.1 s lets it refill
            // the inventory.
            GameFileSerializer.LoadGameFromDisk("profile", profile => profile.LoadGame(false));
            Driver.Run(0.1f);
            Assert.Equal(new[] { InventoryItem.Level4MoonShapedKey }, Inventory.Items);
        }

        [Fact]
        public void AKeyDoorOpensOnlyWithItsKeyHeldAndUsesItUp()
        {
            Build(InventoryItem.Level4MoonShapedKey, InventoryItem.Level4ToyElephant);
            var body = InteractionScene.Prop("Moon door", new Vector3(0f, 1f, 0.5f), new Vector3(0.8f, 2f, 0.05f));
            body.gameObject.SetActive(false);
            body.gameObject.AddComponent<HingeJoint>().axis = Vector3.up;
            var lamp = Scene.Object("Moon lamp");
            lamp.SetActive(false);
            var door = body.gameObject.AddComponent<DoorBehaviour>();
            // The door is locked both by key and by its plain lock.
            door.Set("isLockedWithKey", true).Set("isLocked", true);
            var keyLock = body.gameObject.AddComponent<ClickableLockedDoor>();
            // Only the moon key unlocks it. Unlocking turns the lamp on and disables nothing.
            keyLock.Set("itemToUnlockDoor", InventoryItem.Level4MoonShapedKey)
                .Set("gameObjectsToEnableOnUnlock", new[] { lamp })
                .Set("gameObjectsToDisableOnUnlock", new GameObject[0]);
            body.gameObject.SetActive(true);
            Driver.Step(2);

            // Without the key, and with the key only carried, the door stays shut.
            Click(true);
            // The first click pair is made with an empty inventory. The second comes after the key
            // is added but not selected.
            Click(false);
            Inventory.AddItem(InventoryItem.Level4MoonShapedKey);
            Click(true);
            Click(false);
            Assert.True(door.IsLockedWithKey);
            // The door body stays kinematic while it is locked.
            Assert.True(body.isKinematic);

            // The wrong item in hand does nothing either.
            Inventory.AddItem(InventoryItem.Level4ToyElephant);
            Press(KeyCode.Tab);
            Click(true);
            Click(false);
            Click(true);
            Click(false);
            Assert.True(door.IsLockedWithKey);

            // Holding the key (the second item on the wheel), a click unlocks the door and uses the key up.
            Press(KeyCode.Tab);
            Press(KeyCode.Tab);
            Press(KeyCode.D);
            Click(true);
            Click(false);
            Click(true);
            Click(false);
            // Once unlocked, the body turns non-kinematic, the lamp comes on and only the elephant
            // is left, so the key has been removed.
            Assert.False(door.IsLockedWithKey);
            Assert.False(body.isKinematic);
            Assert.True(lamp.activeSelf);
            Assert.Equal(new[] { InventoryItem.Level4ToyElephant }, Inventory.Items);
        }
    }
}
