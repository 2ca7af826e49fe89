/*
 * Swaps the egg's sunny-side-up mesh through two eaten stages during the use animation and
 * restores the first stored mesh on landing.
 */
using UnityEngine;

namespace BetterVisualCues.MeshPatch
{
    public class EggPatch : ItemPatch
    {
        /// <summary>
        /// The trailing parenthesis is part of the string; the registry key below is just "Egg".
        /// </summary>
        public override string ItemName { get { return "Egg("; } }
        public override void Created(Item __instance)
        {
            if (MeshRegistry.GetOriginal("Egg") == null)
            {
                MeshRegistry.SetOriginal("Egg", __instance.transform.Find("Egg_SunnySideUp").GetComponent<MeshFilter>().sharedMesh);
            }
        }
        public override void AnimationUpdated(string emoteName, CharacterAnimations __instance)
        {
            if (emoteName == "A_Scout_Land")
            {
                // The registry holds one original per key, so every egg instance is restored to
                // the mesh taken from the first one created.
                PlayRemoveAnimationPatch.item?.transform.Find("Egg_SunnySideUp").GetComponent<MeshFilter>().sharedMesh = MeshRegistry.GetOriginal("Egg");
            }
        }

        public override void AnimationTick()
        {
            if (PlayRemoveAnimationPatch.anim == "A_Scout_Use_Item")
            {
                // At animTime 0.5 the modifier is about 0.42, so Eat_2 shows; Eat_3 follows after
                // animTime 0.9.
                float modifier = 1 / (1.2f / PlayRemoveAnimationPatch.animTime);
                if (modifier > 0.25f)
                    if (PlayRemoveAnimationPatch.item?.transform.Find("Egg_SunnySideUp").GetComponent<MeshFilter>().sharedMesh != MeshRegistry.Get("Egg_Eat_2"))
                        PlayRemoveAnimationPatch.item?.transform.Find("Egg_SunnySideUp").GetComponent<MeshFilter>().sharedMesh = MeshRegistry.Get("Egg_Eat_2");
                if (modifier > 0.75f)
                    if (PlayRemoveAnimationPatch.item?.transform.Find("Egg_SunnySideUp").GetComponent<MeshFilter>().sharedMesh != MeshRegistry.Get("Egg_Eat_3"))
                        PlayRemoveAnimationPatch.item?.transform.Find("Egg_SunnySideUp").GetComponent<MeshFilter>().sharedMesh = MeshRegistry.Get("Egg_Eat_3");
            }
        }
    }
}
