/*
 * Handles the poison cluster mushroom the same way as the plain cluster: two eaten stages during
 * use and a restore on landing. It keeps its own registry key and Cluster_Shroom_Poison eat
 * meshes, and is driven by the shared PlayRemoveAnimationPatch state.
 */
using UnityEngine;

namespace BetterVisualCues.MeshPatch
{
    public class ClusterShroomPoison : ItemPatch
    {
        public override string ItemName { get { return "Mushroom Cluster Poison"; } }
        public override void Created(Item __instance)
        {
            // The key "Cluster Shroom Poison" keeps this variant's original apart from the plain
            // cluster's, even though both read the "Mushroom Cluster" child.
            if (MeshRegistry.GetOriginal("Cluster Shroom Poison") == null)
            {
                MeshRegistry.SetOriginal("Cluster Shroom Poison", __instance.transform.Find("Mushroom Cluster").GetComponent<MeshFilter>().sharedMesh);
            }
        }
        public override void AnimationUpdated(string emoteName, CharacterAnimations __instance)
        {
            if (emoteName == "A_Scout_Land")
            {
                // This restores on every "A_Scout_Land" report, whether or not a stage swap
                // happened before it.
                PlayRemoveAnimationPatch.item?.transform.Find("Mushroom Cluster").GetComponent<MeshFilter>().sharedMesh = MeshRegistry.GetOriginal("Cluster Shroom Poison");
            }
        }

        public override void AnimationTick()
        {
            if (PlayRemoveAnimationPatch.anim == "A_Scout_Use_Item")
            {
                // For example, animTime 0.45 gives 0.375, which passes only 0.25, so Eat_2 shows.
                float modifier = 1 / (1.2f / PlayRemoveAnimationPatch.animTime);
                if (modifier > 0.25f)
                    if (PlayRemoveAnimationPatch.item?.transform.Find("Mushroom Cluster").GetComponent<MeshFilter>().sharedMesh != MeshRegistry.Get("Cluster_Shroom_Poison_Eat_2"))
                        PlayRemoveAnimationPatch.item?.transform.Find("Mushroom Cluster").GetComponent<MeshFilter>().sharedMesh = MeshRegistry.Get("Cluster_Shroom_Poison_Eat_2");
                // This comes after the 0.25 check so that Eat_3 is the final assignment once
                // modifier passes 0.75.
                if (modifier > 0.75f)
                    if (PlayRemoveAnimationPatch.item?.transform.Find("Mushroom Cluster").GetComponent<MeshFilter>().sharedMesh != MeshRegistry.Get("Cluster_Shroom_Poison_Eat_3"))
                        PlayRemoveAnimationPatch.item?.transform.Find("Mushroom Cluster").GetComponent<MeshFilter>().sharedMesh = MeshRegistry.Get("Cluster_Shroom_Poison_Eat_3");
            }
        }
    }
}
