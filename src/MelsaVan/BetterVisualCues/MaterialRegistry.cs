using System.Collections.Generic;
using UnityEngine;
namespace MelsaVan.BetterVisualCues;
/// <summary>
/// Materials taken from the game's own items, by material name, for SetMaterialSlot steps.
/// </summary>
public static class MaterialRegistry
{
    private static readonly Dictionary<string, Material> materials = new Dictionary<string, Material>();
    /// <summary>
    /// Looks through the renderers of the loaded item named item, inactive parts included.
    /// </summary>
    public static void loadMaterialFromItem(string item, string material)
    {
        foreach (var loadedItem in Resources.FindObjectsOfTypeAll<Item>())
        {
            if (loadedItem.name != item)
            {
                continue;
            }
            foreach (var renderer in loadedItem.transform.GetComponentsInChildren<Renderer>(true))
            {
                foreach (var mat in renderer.sharedMaterials)
                {
                    if (mat != null && mat.name == material)
                    {
                        materials[material] = mat;
                    }
                }
            }
        }
    }
    public static Material? GetMaterial(string name)
    {
        return materials.GetValueOrDefault(name);
    }
}
