/*
 * Handles two berry variants with one patch: items whose name contains "Red" use the "Raspberry"
 * child and their own registry key, and all others use the "Cluster Berry (1)" child. Created
 * stores each variant's original once, AnimationTick swaps in the eaten mesh halfway through the
 * use animation, and AnimationUpdated restores the matching original on landing.
 */
using System;
using UnityEngine;

namespace BetterVisualCues.MeshPatch
{
    public class ClusterberryPatch : ItemPatch
    {
        public override string ItemName { get { return "Clusterberry"; } }
        public override void Created(Item __instance)
        {
            // Each variant keeps its own registry entry, ItemName or ItemName + "Red", so each is
            // restored with its own mesh.
            if (MeshRegistry.GetOriginal(__instance.name.Contains("Red") ? ItemName + "Red" : ItemName) == null)
            {
                // The name test here must match the one in the key choice above, or a variant
                // would be stored under the other's key.
                if (!__instance.name.Contains("Red"))
                    MeshRegistry.SetOriginal(ItemName, __instance.transform.Find("Cluster Berry (1)").GetComponent<MeshFilter>().sharedMesh);
                else
                    MeshRegistry.SetOriginal(ItemName + "Red", __instance.transform.Find("Raspberry").GetComponent<MeshFilter>().sharedMesh);
            }
        }
        public override void AnimationUpdated(string emoteName, CharacterAnimations __instance)
        {
            if (emoteName == "A_Scout_Land")
            {
                // !item?.name.Contains("Red") == true holds only for a non-null item without
                // "Red"; a null item falls to the else branch, where the null-conditional
                // assignment does nothing.
                if (!PlayRemoveAnimationPatch.item?.name.Contains("Red") == true)
                    PlayRemoveAnimationPatch.item?.transform.Find("Cluster Berry (1)").GetComponent<MeshFilter>().sharedMesh = MeshRegistry.GetOriginal(ItemName);
                else
                    PlayRemoveAnimationPatch.item?.transform.Find("Raspberry").GetComponent<MeshFilter>().sharedMesh = MeshRegistry.GetOriginal(ItemName + "Red");
            }
        }

        public override void AnimationTick()
        {
            if (PlayRemoveAnimationPatch.anim == "A_Scout_Use_Item")
            {
                float modifier = 1 / (1.2f / PlayRemoveAnimationPatch.animTime);
                // animTime 0.6 gives modifier 0.5, so in both branches the swap starts just after
                // that point.
                if (!PlayRemoveAnimationPatch.item?.name.Contains("Red") == true)
                {
                    if (modifier > 0.5f)
                        if (PlayRemoveAnimationPatch.item?.transform.Find("Cluster Berry (1)").GetComponent<MeshFilter>().sharedMesh != MeshRegistry.Get("ClusterBerry_Eat_2"))
                            PlayRemoveAnimationPatch.item?.transform.Find("Cluster Berry (1)").GetComponent<MeshFilter>().sharedMesh = MeshRegistry.Get("ClusterBerry_Eat_2");
                } 
                else
                {
                    // Both variants switch to the same ClusterBerry_Eat_2 mesh; only the child
                    // differs.
                    if (modifier > 0.5f)
                        if (PlayRemoveAnimationPatch.item?.transform.Find("Raspberry").GetComponent<MeshFilter>().sharedMesh != MeshRegistry.Get("ClusterBerry_Eat_2"))
                            PlayRemoveAnimationPatch.item?.transform.Find("Raspberry").GetComponent<MeshFilter>().sharedMesh = MeshRegistry.Get("ClusterBerry_Eat_2");
                }
            }
        }
    }
}
