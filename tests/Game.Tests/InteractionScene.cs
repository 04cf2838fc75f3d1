using StandIn;
using UnityEngine;

namespace Game.Tests
{
    /// <summary>
    /// Scene pieces for the interaction, inventory, death, area and trigger-zone tests: a plain player body
    /// for the trigger zones that need no full rig, trigger boxes, and moving a body through them.
    /// </summary>
    public static class InteractionScene
    {
        /// <summary>
        /// "PlayerPrefab" as only a kinematic body with a box collider (feet at its position) and the camera, found by the
        /// scene's AssetManager; a DelayedExecution beside it as on the level's managers.
        /// </summary>
        public static Rigidbody PlainPlayer(Vector3 position)
        {
            var player = new GameObject("PlayerPrefab");
            player.tag = "Player";
            player.transform.position = position;
            var body = player.AddComponent<Rigidbody>();
            body.isKinematic = true;
            var box = player.AddComponent<BoxCollider>();
            box.size = new Vector3(0.5f, 1.2f, 0.5f);
            box.center = new Vector3(0f, 0.6f, 0f);
            Scene.Object("Camera", player.transform).AddComponent<Camera>().transform.localPosition = new Vector3(0f, 1.1f, 0f);

            var managers = new GameObject("Managers");
            managers.SetActive(false);
            managers.AddComponent<AssetManager>().player = player;
            managers.AddComponent<DelayedExecution>();
            managers.SetActive(true);
            return body;
        }

        /// <summary>
        /// The full player rig (PlayerRig) with its camera at the head: the twist bone sits at its parent's
        /// origin as in the prefab.
        /// </summary>
        public static PlayerRig Player()
        {
            var rig = PlayerRig.Build();
            rig.CameraBehaviour.transform.localPosition = Vector3.zero;
            // The prefab's interaction sounds.
            AudioScene.Manager("Effects/Doors/Locked=locked1", "Effects/Player/Inventory=inventory1");
            rig.Player.GetComponent<DoorOpener>().Set("audioLocked", AudioScene.Source("DoorLocked", AudioType.Effect, "Effects/Doors/Locked", rig.Player.transform));
            var wheel = rig.Player.GetComponent<InventoryVisualization>() ?? rig.Player.AddComponent<InventoryVisualization>();
            foreach (var sound in new[] { "tryOpenEmptyInventorySound", "inventoryOpened", "inventoryClosed", "inventoryItemScroll", "inventoryItemSelected" })
            {
                wheel.Set(sound, AudioScene.Source(sound, AudioType.Effect, "Effects/Player/Inventory", rig.Player.transform));
            }
            // What the inventory wheel finds: its cameras on the rig, the highlight particles and the item light.
            if (rig.Rig.InventoryCameraRight == null)
            {
                rig.Rig.InventoryCameraRight = Scene.Add<Camera>("InventoryCameraRight", rig.Rig.transform).gameObject;
                rig.Rig.InventoryCameraLeft = Scene.Add<Camera>("InventoryCameraLeft", rig.Rig.transform).gameObject;
            }
            if (GameObject.Find("Inventory Highlighter") == null)
            {
                Scene.Add<ParticleSystem>("Sparkles", Scene.Object("Inventory Highlighter", rig.Rig.transform).transform);
                Scene.Add<Light>("Inventory Item Light", rig.Rig.transform);
            }
            return rig;
        }

        /// <summary>
        /// The level's Inventory with its content asset: one data entry (with a model prefab) per item kind.
        /// </summary>
        public static Inventory Inventory(params InventoryItem[] kinds)
        {
            var content = ScriptableObject.CreateInstance<InventoryContent>();
            foreach (var kind in kinds)
            {
                var model = new GameObject(kind + " model");
                model.AddComponent<MeshFilter>();
                model.AddComponent<MeshRenderer>();
                content.items.Add(new Inventory.InventoryItemData { identifier = kind, modelPrefab = model });
            }
            var go = new GameObject("Inventory");
            go.SetActive(false);
            var inventory = go.AddComponent<Inventory>();
            inventory.Set("everyInventoryItem", content);
            go.SetActive(true);
            return inventory;
        }

        /// <summary>
        /// A movable prop: a box collider with a rigidbody that floats (no floor holds it in the stand-in),
        /// with its gameplay tags when it has any.
        /// </summary>
        public static Rigidbody Prop(string name, Vector3 position, Vector3 size, Tag tags = 0)
        {
            var go = new GameObject(name);
            go.SetActive(false);
            go.transform.position = position;
            go.AddComponent<BoxCollider>().size = size;
            var body = go.AddComponent<Rigidbody>();
            body.useGravity = false;
            if (tags != 0)
            {
                go.AddComponent<MultiTag>().tags = tags;
            }
            go.SetActive(true);
            return body;
        }

        /// <summary>A trigger box holding T, centred at center.</summary>
        public static T Zone<T>(string name, Vector3 center, Vector3 size) where T : Component
        {
            var go = new GameObject(name);
            go.SetActive(false);
            go.transform.position = center;
            var box = go.AddComponent<BoxCollider>();
            box.isTrigger = true;
            box.size = size;
            var component = go.AddComponent<T>();
            return component;
        }

        /// <summary>Puts the body at the position and runs the frames that hold a physics step.</summary>
        public static void MoveTo(Component body, Vector3 position)
        {
            body.transform.position = position;
            Driver.Run(0.05f);
        }
    }

    /// <summary>A scene object that records the messages sent to it by name.</summary>
    public sealed class MessageTarget : MonoBehaviour
    {
        public readonly System.Collections.Generic.List<string> Received = new System.Collections.Generic.List<string>();

        void ContinueEvent01()
        {
            Received.Add("ContinueEvent01");
        }

        void ContinueEvent01(string argument)
        {
            Received.Add("ContinueEvent01 " + argument);
        }
    }
}
