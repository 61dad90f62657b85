// Stand-in for the engine's LayerMask: layer names come from ProjectSettings/TagManager.asset beside the binaries.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public struct LayerMask
    {
        static string[] s_Layers;

        public int value { get; set; }

        public static implicit operator LayerMask(int intVal)
        {
            return new LayerMask { value = intVal };
        }

        // The layer index of a name, -1 when no layer has it.
        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName))
            {
                return -1;
            }
            return Array.IndexOf(s_Layers ??= ReadLayers(), layerName);
        }

        // The bit mask of the named layers; unknown names add nothing.
        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (var layerName in layerNames)
            {
                int layer = NameToLayer(layerName);
                if (layer != -1)
                {
                    mask |= 1 << layer;
                }
            }
            return mask;
        }

        // The "  - Name" lines under "  layers:"; an empty slot is "  - " with nothing after.
        static string[] ReadLayers()
        {
            var path = Path.Combine(AppContext.BaseDirectory, "ProjectSettings", "TagManager.asset");
            var layers = new List<string>();
            bool inLayers = false;
            foreach (var line in File.ReadAllLines(path))
            {
                if (inLayers && line.StartsWith("  -"))
                {
                    layers.Add(line.Substring(3).Trim());
                }
                else
                {
                    inLayers = line.TrimEnd() == "  layers:";
                    if (!inLayers && layers.Count > 0)
                    {
                        break;
                    }
                }
            }
            return layers.ToArray();
        }
    }
}
