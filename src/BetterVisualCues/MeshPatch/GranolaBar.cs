/*
 * Swaps the granola bar's mesh through two eaten stages during the use animation and restores the
 * stored original when landing is reported.
 */
using UnityEngine;

namespace BetterVisualCues.MeshPatch
{
    public class GranolaBar : ItemPatch
    {
        public override string ItemName { get { return "Granola Bar"; } }
        public override void Created(Item __instance)
        {
            // ItemName serves as the registry key here, so renaming it also changes where the
            // original is stored and read.
            if (MeshRegistry.GetOriginal(ItemName) == null)
            {
                MeshRegistry.SetOriginal(ItemName, __instance.transform.Find("GranolaBar").GetComponent<MeshFilter>().sharedMesh);
            }
        }
        public override void AnimationUpdated(string emoteName, CharacterAnimations __instance)
        {
            if (emoteName == "A_Scout_Land")
            {
                PlayRemoveAnimationPatch.item?.transform.Find("GranolaBar").GetComponent<MeshFilter>().sharedMesh = MeshRegistry.GetOriginal(ItemName);
            }
        }

        public override void AnimationTick()
        {
            if (PlayRemoveAnimationPatch.anim == "A_Scout_Use_Item")
            {
                // Eat_2 shows after animTime 0.3 and Eat_3 after 0.9, with no stage at 0.5.
                float modifier = 1 / (1.2f / PlayRemoveAnimationPatch.animTime);
                if (modifier > 0.25f)
                    if (PlayRemoveAnimationPatch.item?.transform.Find("GranolaBar").GetComponent<MeshFilter>().sharedMesh != MeshRegistry.Get("Granola_Bar_Eat_2"))
                        PlayRemoveAnimationPatch.item?.transform.Find("GranolaBar").GetComponent<MeshFilter>().sharedMesh = MeshRegistry.Get("Granola_Bar_Eat_2");
                // This must follow the 0.25 check so Eat_3 is assigned last once both pass;
                // otherwise the bar would show Eat_2 near the end.
                if (modifier > 0.75f)
                    if (PlayRemoveAnimationPatch.item?.transform.Find("GranolaBar").GetComponent<MeshFilter>().sharedMesh != MeshRegistry.Get("Granola_Bar_Eat_3"))
                        PlayRemoveAnimationPatch.item?.transform.Find("GranolaBar").GetComponent<MeshFilter>().sharedMesh = MeshRegistry.Get("Granola_Bar_Eat_3");
            }
        }
    }
}
