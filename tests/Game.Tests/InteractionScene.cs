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
