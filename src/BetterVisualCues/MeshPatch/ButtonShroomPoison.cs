/*
 * Swaps the poison button mushroom's mesh through eating stages during the use animation and
 * restores the first-seen mesh on landing. Created stores that original in MeshRegistry.
 * AnimationTick reads the shared PlayRemoveAnimationPatch.anim, animTime and item to pick a stage,
 * and AnimationUpdated puts the stored mesh back when "A_Scout_Land" arrives.
 */
using UnityEngine;

namespace BetterVisualCues.MeshPatch
{
    public class ButtonShroomPoison : ItemPatch
    {
        public override string ItemName { get { return "Mushroom Normie Poison"; } }
        public override void Created(Item __instance)
        {
            // Only the first instance fills this key, and later ones never overwrite it.
            if (MeshRegistry.GetOriginal("Button Shroom Poison") == null)
            {
                MeshRegistry.SetOriginal("Button Shroom Poison", __instance.transform.Find("Mushroom Normie (1)").GetComponent<MeshFilter>().sharedMesh);
            }
        }
        public override void AnimationUpdated(string emoteName, CharacterAnimations __instance)
        {
            if (emoteName == "A_Scout_Land")
            {
                PlayRemoveAnimationPatch.item?.transform.Find("Mushroom Normie (1)").GetComponent<MeshFilter>().sharedMesh = MeshRegistry.GetOriginal("Button Shroom Poison");
            }
        }

        public override void AnimationTick()
        {
            if (PlayRemoveAnimationPatch.anim == "A_Scout_Use_Item")
            {
                // modifier is animTime / 1.2, so the thresholds 0.25, 0.5 and 0.75 fall at
                // animTime 0.3, 0.6 and 0.9; at animTime 0.7 the mesh ends on Eat_3.
                float modifier = 1 / (1.2f / PlayRemoveAnimationPatch.animTime);
                if (modifier > 0.25f)
                    if (PlayRemoveAnimationPatch.item?.transform.Find("Mushroom Normie (1)").GetComponent<MeshFilter>().sharedMesh != MeshRegistry.Get("Button_Shroom_Poison_Eat_2"))
                        PlayRemoveAnimationPatch.item?.transform.Find("Mushroom Normie (1)").GetComponent<MeshFilter>().sharedMesh = MeshRegistry.Get("Button_Shroom_Poison_Eat_2");
                if (modifier > 0.5f)
                    if (PlayRemoveAnimationPatch.item?.transform.Find("Mushroom Normie (1)").GetComponent<MeshFilter>().sharedMesh != MeshRegistry.Get("Button_Shroom_Poison_Eat_3"))
                        PlayRemoveAnimationPatch.item?.transform.Find("Mushroom Normie (1)").GetComponent<MeshFilter>().sharedMesh = MeshRegistry.Get("Button_Shroom_Poison_Eat_3");
                // The last passing check assigns last, so past 0.75 each tick sets Eat_2 and Eat_3
                // again before Eat_4; the checks must stay in ascending order.
                if (modifier > 0.75f)
                    if (PlayRemoveAnimationPatch.item?.transform.Find("Mushroom Normie (1)").GetComponent<MeshFilter>().sharedMesh != MeshRegistry.Get("Button_Shroom_Poison_Eat_4"))
                        PlayRemoveAnimationPatch.item?.transform.Find("Mushroom Normie (1)").GetComponent<MeshFilter>().sharedMesh = MeshRegistry.Get("Button_Shroom_Poison_Eat_4");
            }
        }
    }
}
