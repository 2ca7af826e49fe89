using System.Collections.Generic;
using UnityEngine;
namespace MelsaVan.BetterVisualCues;
/// <summary>
/// The loaded asset bundles, keyed by file name, and the original meshes that SetOriginalMesh steps
/// record, keyed by tag.
/// </summary>
public static class MeshRegistry
{
    public static readonly Dictionary<string, AssetBundle> bundle = new Dictionary<string, AssetBundle>();
    private static readonly Dictionary<string, Mesh?> originals = new Dictionary<string, Mesh?>();
    /// <summary>
    /// The first bundle holding a mesh of that name gives it; null when none does.
    /// </summary>
    public static Mesh? Get(string name)
    {
        foreach (var loaded in bundle.Values)
        {
            var mesh = loaded.LoadAsset<Mesh>(name);
            if (mesh != null)
            {
                return mesh;
            }
        }
        return null;
    }
    public static Mesh? GetOriginal(string tag)
    {
        return originals.GetValueOrDefault(tag);
    }
    public static void SetOriginal(string tag, Mesh? mesh)
    {
        originals[tag] = mesh;
    }
}
