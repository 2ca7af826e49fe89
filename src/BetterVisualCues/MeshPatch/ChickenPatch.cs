/*
 * Shows the turkey egg item's chicken mesh through two eaten stages during the use animation and
 * puts the stored original back on landing, driven by the same shared PlayRemoveAnimationPatch
 * state.
 */
using UnityEngine;

namespace BetterVisualCues.MeshPatch
{
    public class ChickenPatch : ItemPatch
    {
        public override string ItemName { get { return "EggTurkey"; } }
        public override void Created(Item __instance)
        {
            // The registry key "Chicken" differs from ItemName, and the restore below must read
            // the same key.
            if (MeshRegistry.GetOriginal("Chicken") == null)
            {
                MeshRegistry.SetOriginal("Chicken", __instance.transform.Find("Chicken").GetComponent<MeshFilter>().sharedMesh);
            }
        }
        public override void AnimationUpdated(string emoteName, CharacterAnimations __instance)
        {
            if (emoteName == "A_Scout_Land")
            {
                PlayRemoveAnimationPatch.item?.transform.Find("Chicken").GetComponent<MeshFilter>().sharedMesh = MeshRegistry.GetOriginal("Chicken");
            }
        }

        public override void AnimationTick()
        {
            if (PlayRemoveAnimationPatch.anim == "A_Scout_Use_Item")
            {
                // This equals animTime / 1.2, so Eat_2 appears after animTime 0.3 and Eat_3 after
                // 0.9; there is no 0.5 stage here.
                float modifier = 1 / (1.2f / PlayRemoveAnimationPatch.animTime);
                if (modifier > 0.25f)
                    if (PlayRemoveAnimationPatch.item?.transform.Find("Chicken").GetComponent<MeshFilter>().sharedMesh != MeshRegistry.Get("Chicken_Eat_2"))
                        PlayRemoveAnimationPatch.item?.transform.Find("Chicken").GetComponent<MeshFilter>().sharedMesh = MeshRegistry.Get("Chicken_Eat_2");
                // This comes after the 0.25 check so that Eat_3 wins once both pass.
                if (modifier > 0.75f)
                    if (PlayRemoveAnimationPatch.item?.transform.Find("Chicken").GetComponent<MeshFilter>().sharedMesh != MeshRegistry.Get("Chicken_Eat_3"))
                        PlayRemoveAnimationPatch.item?.transform.Find("Chicken").GetComponent<MeshFilter>().sharedMesh = MeshRegistry.Get("Chicken_Eat_3");
            }
        }
    }
}
