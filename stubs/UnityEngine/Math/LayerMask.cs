// Stand-in for the Unity engine (UnityEngine): the LayerMask bit mask and layer name table. Own code written from the game's callers.
using System;

namespace UnityEngine
{
    /// <summary>Bit mask of layers (bit n = layer n), convertible to and from int.</summary>
    [Serializable]
    public struct LayerMask
    {
        public int value;

        // Unity's built-in layers; the project defines no user layers in this stand-in.
        private static readonly string[] s_Names = new string[32];
        static LayerMask()
        {
            s_Names[0] = "Default";
            s_Names[1] = "TransparentFX";
            s_Names[2] = "Ignore Raycast";
            s_Names[4] = "Water";
            s_Names[5] = "UI";
        }

        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int intVal) => new LayerMask { value = intVal };

        /// <summary>Layer index of a name, or -1 when no layer has that name.</summary>
        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            return Array.IndexOf(s_Names, layerName);
        }

        /// <summary>Name of a layer index, or "" when unnamed or out of range.</summary>
        public static string LayerToName(int layer) => layer >= 0 && layer < 32 ? s_Names[layer] ?? "" : "";

        /// <summary>Mask with the bits of every named layer set; unknown names are skipped.</summary>
        public static int GetMask(params string[] layerNames)
        {
            if (layerNames == null) throw new ArgumentNullException(nameof(layerNames));
            int mask = 0;
            foreach (var name in layerNames)
            {
                int layer = NameToLayer(name);
                if (layer != -1) mask |= 1 << layer;
            }
            return mask;
        }
    }
}
