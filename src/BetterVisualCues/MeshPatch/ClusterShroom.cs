/*
 * Swaps the cluster mushroom's mesh through two eaten stages during the use animation and restores
 * the first stored mesh when the landing animation is reported.
 */
using UnityEngine;

namespace BetterVisualCues.MeshPatch
{
    public class ClusterShroom : ItemPatch
    {
        /// <summary>
        /// The trailing parenthesis is part of the name string; the child looked up below is
        /// "Mushroom Cluster" without it.
        /// </summary>
        public override string ItemName { get { return "Mushroom Cluster("; } }
        public override void Created(Item __instance)
        {
            // This shares the child name with the poison variant but keeps its own key, "Cluster
            // Shroom", so the two restore separate meshes.
            if (MeshRegistry.GetOriginal("Cluster Shroom") == null)
            {
                MeshRegistry.SetOriginal("Cluster Shroom", __instance.transform.Find("Mushroom Cluster").GetComponent<MeshFilter>().sharedMesh);
            }
        }
        public override void AnimationUpdated(string emoteName, CharacterAnimations __instance)
        {
            if (emoteName == "A_Scout_Land")
            {
                PlayRemoveAnimationPatch.item?.transform.Find("Mushroom Cluster").GetComponent<MeshFilter>().sharedMesh = MeshRegistry.GetOriginal("Cluster Shroom");
            }
        }

        public override void AnimationTick()
        {
            if (PlayRemoveAnimationPatch.anim == "A_Scout_Use_Item")
            {
                // With animTime / 1.2, Eat_2 shows after animTime 0.3 and Eat_3 after 0.9; at 1.0
                // both checks pass and Eat_3 is assigned last.
                float modifier = 1 / (1.2f / PlayRemoveAnimationPatch.animTime);
                if (modifier > 0.25f)
                    if (PlayRemoveAnimationPatch.item?.transform.Find("Mushroom Cluster").GetComponent<MeshFilter>().sharedMesh != MeshRegistry.Get("Cluster_Shroom_Eat_2"))
                        PlayRemoveAnimationPatch.item?.transform.Find("Mushroom Cluster").GetComponent<MeshFilter>().sharedMesh = MeshRegistry.Get("Cluster_Shroom_Eat_2");
                if (modifier > 0.75f)
                    if (PlayRemoveAnimationPatch.item?.transform.Find("Mushroom Cluster").GetComponent<MeshFilter>().sharedMesh != MeshRegistry.Get("Cluster_Shroom_Eat_3"))
                        PlayRemoveAnimationPatch.item?.transform.Find("Mushroom Cluster").GetComponent<MeshFilter>().sharedMesh = MeshRegistry.Get("Cluster_Shroom_Eat_3");
            }
        }
    }
}
