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
        /// "PlayerPrefab" as only a kinematic body with a box collider (feet at its position) and the camera,
        /// found by the scene's AssetManager; a DelayedExecution beside it as on the level's managers.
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
        /// The full player rig (PlayerRig) with its camera at the head (the twist bone sits at its parent's
        /// origin as in the prefab), the prefab's interaction sounds, and the level's Inventory with the data of
        /// the given item kinds.
        /// </summary>
        public static PlayerRig Player(params InventoryItem[] kinds)
        {
            var rig = PlayerRig.Build();
            rig.CameraBehaviour.transform.localPosition = Vector3.zero;
            // The prefab's interaction sounds.
            AudioScene.Manager("Effects/Doors/Locked=locked1", "Effects/Player/Inventory=inventory1", "Ambience/Death/Loop=death1");
            rig.Player.GetComponent<DoorOpener>().Set("audioLocked", AudioScene.Source("DoorLocked", AudioType.Effect, "Effects/Doors/Locked", rig.Player.transform));
            var wheel = rig.Player.GetComponent<InventoryVisualization>() ?? rig.Player.AddComponent<InventoryVisualization>();
            foreach (var sound in new[] { "tryOpenEmptyInventorySound", "inventoryOpened", "inventoryClosed", "inventoryItemScroll", "inventoryItemSelected" })
            {
                wheel.Set(sound, AudioScene.Source(sound, AudioType.Effect, "Effects/Player/Inventory", rig.Player.transform));
            }
            // The crosshair's icons.
            var crosshair = rig.CameraBehaviour.GetComponent<ColoredCrosshair>();
            foreach (var icon in new[] { "handInteractable", "handInteracting", "handDoorHandle", "handLocked", "middleOfScreenDot", "pictureViewer" })
            {
                if (crosshair.Get(icon) == null)
                {
                    crosshair.Set(icon, new Texture2D(1, 1) { name = icon });
                }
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
            Inventory(kinds);
            return rig;
        }

        /// <summary>
        /// What death and respawn need beside the player: the health on the player (CharacterCameraFX), its
        /// wake-up clip, the menu texts, and the SpawnManager with its death-cube prefab: the waiting room with
        /// the clickable "Continue" text 0.4 m ahead of the eyes and the death ambience.
        /// </summary>
        public static SpawnManager Spawner(PlayerRig rig)
        {
            if (rig.Player.GetComponent<CharacterCameraFX>() == null)
            {
                rig.Player.AddComponent<CharacterCameraFX>();
            }
            var wakeUp = PlayerRig.Clip("Kid_WakeUp", 2f);
            rig.Player.GetComponent<Animation>().AddClip(wakeUp, wakeUp.name);
            TextScene.AddTo(rig);

            var cube = new GameObject("DeathCube");
            cube.transform.position = new Vector3(0f, -500f, 0f);
            var cont = Scene.Object("Continue", cube.transform);
            cont.transform.localPosition = new Vector3(0f, 1.1f, 0.4f);
            cont.AddComponent<lookatcamera>().enabled = false;
            var text = Scene.Object("Continue Text", cont.transform);
            text.transform.localPosition = Vector3.zero;
            text.AddComponent<TextMesh>();
            text.AddComponent<MeshRenderer>();
            text.AddComponent<BoxCollider>().size = new Vector3(0.4f, 0.1f, 0.05f);
            text.AddComponent<Rigidbody>().useGravity = false;
            AudioScene.Source("amb_Death", AudioType.Ambient, "Ambience/Death/Loop", cube.transform, true);

            var go = new GameObject("SpawnManager");
            go.SetActive(false);
            var spawner = go.AddComponent<SpawnManager>();
            spawner.deathCubePrefab = cube;
            go.SetActive(true);
            return spawner;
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

    /// <summary>A scene object that records the event message sent to it with the zone's name.</summary>
    public sealed class MessageTarget : MonoBehaviour
    {
        public readonly System.Collections.Generic.List<string> Received = new System.Collections.Generic.List<string>();

        void ContinueEvent01(string argument)
        {
            Received.Add("ContinueEvent01 " + argument);
        }
    }
}
