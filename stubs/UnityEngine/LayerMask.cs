// Stand-in for UnityEngine's LayerMask (the fixed table of the project's layer names).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Serializable]
    public struct LayerMask
    {
        // Unity's built-in layers, then the ones the game names. The numbers follow the game's own
        // literals: the player is on 8 (WaterSplash), IgnoreAllCollisions on 13 (Level03Event_Puzzle);
        // Collide_Player_Only takes 17, which every player raycast and overlap mask leaves out.
        static readonly Dictionary<int, string> s_Names = new Dictionary<int, string>
        {
            { 0, "Default" },
            { 1, "TransparentFX" },
            { 2, "Ignore Raycast" },
            { 4, "Water" },
            { 5, "UI" },
            { 8, "Player" },
            { 13, "IgnoreAllCollisions" },
            { 17, "Collide_Player_Only" },
        };

        // -1 when no layer has that name.
        public static int NameToLayer(string layerName)
        {
            foreach (KeyValuePair<int, string> pair in s_Names)
            {
                if (pair.Value == layerName)
                {
                    return pair.Key;
                }
            }
            return -1;
        }

        // "" for a layer without a name.
        public static string LayerToName(int layer)
        {
            string name;
            return s_Names.TryGetValue(layer, out name) ? name : "";
        }
    }
}
