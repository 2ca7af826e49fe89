/*
 * Gives the chubby mushroom a single eaten stage halfway through the use animation and restores
 * the stored mesh on landing.
 */
using UnityEngine;

namespace BetterVisualCues.MeshPatch
{
    public class ChubbyShroom : ItemPatch
    {
        public override string ItemName { get { return "Mushroom Chubby"; } }
        public override void Created(Item __instance)
        {
            if (MeshRegistry.GetOriginal("Chubby Shroom") == null)
            {
                // ItemName doubles as the child transform name here, so changing ItemName also
                // changes which child's mesh is read and swapped.
                MeshRegistry.SetOriginal("Chubby Shroom", __instance.transform.Find(ItemName).GetComponent<MeshFilter>().sharedMesh);
            }
        }
        public override void AnimationUpdated(string emoteName, CharacterAnimations __instance)
        {
            if (emoteName == "A_Scout_Land")
            {
                // If no item is tracked, the null-conditional chain assigns nothing.
                PlayRemoveAnimationPatch.item?.transform.Find(ItemName).GetComponent<MeshFilter>().sharedMesh = MeshRegistry.GetOriginal("Chubby Shroom");
            }
        }

        public override void AnimationTick()
        {
            if (PlayRemoveAnimationPatch.anim == "A_Scout_Use_Item")
            {
                // animTime / 1.2 exceeds 0.5 once animTime passes 0.6, which is the only point
                // where the mesh changes.
                float modifier = 1 / (1.2f / PlayRemoveAnimationPatch.animTime);
                if (modifier > 0.5f)
                    if (PlayRemoveAnimationPatch.item?.transform.Find(ItemName).GetComponent<MeshFilter>().sharedMesh != MeshRegistry.Get("Chubby_Shroom_Eat_2"))
                        PlayRemoveAnimationPatch.item?.transform.Find(ItemName).GetComponent<MeshFilter>().sharedMesh = MeshRegistry.Get("Chubby_Shroom_Eat_2");
            }
        }
    }
}
