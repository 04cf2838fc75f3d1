using System.Collections.Generic;
using StandIn;
using UnityEngine;

namespace Game.Tests
{
    /// <summary>
    /// Pieces of levels 00 to 02 as their scenes hold them: the level (MenuScene's player and managers, the
    /// camera at the head), sounds, ambiences, doors, trigger zones, and the player's walking and clicking.
    /// </summary>
    public static class EarlyLevelsScene
    {
        public static PlayerRig Level(string level)
        {
            var rig = MenuScene.Level(level);
            rig.CameraBehaviour.transform.localPosition = Vector3.zero;
            return rig;
        }

        public static GameObject Inactive(string name, Transform parent = null)
        {
            var go = Scene.Object(name, parent);
            go.SetActive(false);
            return go;
        }

        /// <summary>Fills a serialized class field with a new object, as the scene's serializer does; returns it.</summary>
        public static object New(object target, string field)
        {
            var type = target.GetType();
            System.Reflection.FieldInfo info = null;
            for (; info == null && type != null; type = type.BaseType)
            {
                info = type.GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
            }
            var value = System.Activator.CreateInstance(info.FieldType, true);
            info.SetValue(target, value);
            return value;
        }

        public static PlayerAudioSource Sound(string name)
        {
            return PlayerRig.Sound(name, null);
        }

        public static AmbiencePlayer Ambience(string name, bool active)
        {
            var ambience = Scene.Add<AmbiencePlayer>(name);
            return ambience.Set("isActive", active).Set("sources", new List<PlayerAudioSource> { PlayerRig.Sound(name + " loop", ambience.transform) });
        }

        /// <summary>An Animation holding the clips (1 s each), the first its default clip.</summary>
        public static Animation Clips(string name, params string[] clips)
        {
            var animation = Scene.Add<Animation>(name);
            foreach (var clip in clips)
            {
                animation.AddClip(PlayerRig.Clip(clip, 1f), clip);
            }
            animation.clip = animation.GetClip(clips[0]);
            return animation;
        }

        /// <summary>A hinged door body at the position, its y turned by openAngle; its serialized tweens as the scene has them.</summary>
        public static DoorBehaviour Door(string name, Vector3 at, float openAngle = 0f, bool lockedWithKey = false)
        {
            var go = Inactive(name);
            go.transform.position = at;
            go.transform.localEulerAngles = new Vector3(0f, openAngle, 0f);
            go.AddComponent<BoxCollider>().size = new Vector3(0.8f, 2f, 0.05f);
            go.AddComponent<Rigidbody>().useGravity = false;
            go.AddComponent<HingeJoint>().axis = Vector3.up;
            var door = go.AddComponent<DoorBehaviour>();
            door.Set("isLocked", lockedWithKey).Set("isLockedWithKey", lockedWithKey);
            door.Set("openDoorRotation", new ITweenRotateTo()).Set("closeDoorRotation", new ITweenRotateTo(0.5f, 0f, Axis.y, iTween.EaseType.linear));
            go.SetActive(true);
            return door;
        }

        /// <summary>An inactive trigger box of T (InteractionScene.Zone): set its fields, then activate it.</summary>
        public static T Zone<T>(string name, Vector3 center, float size = 2f) where T : Component
        {
            return InteractionScene.Zone<T>(name, center, Vector3.one * size);
        }

        public static void WalkTo(PlayerRig rig, Vector3 position)
        {
            InteractionScene.MoveTo(rig.Body, position);
        }

        /// <summary>A click of the left mouse at what the player looks at.</summary>
        public static void Click()
        {
            Driver.SetMouseButton(0, true);
            Driver.Step(2);
            Driver.SetMouseButton(0, false);
            Driver.Step(2);
        }
    }
}
