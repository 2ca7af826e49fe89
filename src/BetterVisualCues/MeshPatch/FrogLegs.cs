/*
 * Gives the frog legs one eaten stage halfway through the use animation and restores the stored
 * mesh of the nested FrogLegsGreen child on landing.
 */
using UnityEngine;

namespace BetterVisualCues.MeshPatch
{
    public class FrogLegs : ItemPatch
    {
        public override string ItemName { get { return "FrogLegs"; } }
        public override void Created(Item __instance)
        {
            if (MeshRegistry.GetOriginal("Frog Legs") == null)
            {
                // The path reaches into a nested child, so both "FrogLegs (1)" and "FrogLegsGreen"
                // must exist under the item for the lookup to resolve.
                MeshRegistry.SetOriginal("Frog Legs", __instance.transform.Find("FrogLegs (1)/FrogLegsGreen").GetComponent<MeshFilter>().sharedMesh);
            }
        }
        public override void AnimationUpdated(string emoteName, CharacterAnimations __instance)
        {
            if (emoteName == "A_Scout_Land")
            {
                // This uses the same nested path as Created, so the restored mesh lands on the
                // child it came from.
                PlayRemoveAnimationPatch.item?.transform.Find("FrogLegs (1)/FrogLegsGreen").GetComponent<MeshFilter>().sharedMesh = MeshRegistry.GetOriginal("Frog Legs");
            }
        }

        public override void AnimationTick()
        {
            if (PlayRemoveAnimationPatch.anim == "A_Scout_Use_Item")
            {
                // animTime / 1.2 passes 0.5 after animTime 0.6; before that the original mesh
                // stays.
                float modifier = 1 / (1.2f / PlayRemoveAnimationPatch.animTime);
                if (modifier > 0.5f)
                    if (PlayRemoveAnimationPatch.item?.transform.Find("FrogLegs (1)/FrogLegsGreen").GetComponent<MeshFilter>().sharedMesh != MeshRegistry.Get("Frog_Legs_Eat_2"))
                        PlayRemoveAnimationPatch.item?.transform.Find("FrogLegs (1)/FrogLegsGreen").GetComponent<MeshFilter>().sharedMesh = MeshRegistry.Get("Frog_Legs_Eat_2");
            }
        }
    }
}
