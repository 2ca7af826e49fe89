/*
 * Works like the plain Bugle Shroom patch, but for the poison variant, with its own slot and
 * meshes. Created stores the first "Mushroom Chubby" mesh under "Bugle Shroom Poison".
 * AnimationTick steps through "Bugle_Shroom_Poison_Eat_2" to "_Eat_4" as the use animation
 * advances, and AnimationUpdated restores the stored mesh on "A_Scout_Land".
 */
using UnityEngine;

namespace MelsaVan.BetterVisualCues;

public class BugleShroomPoison : ItemPatch
{
	public override string ItemName => "Mushroom Lace Poison";

	public override void Created(Item __instance)
	{
		// Keeping a separate slot from "Bugle Shroom" lets each variant restore its own uneaten
		// mesh.
		if (MeshRegistry.GetOriginal("Bugle Shroom Poison") == null)
		{
			MeshRegistry.SetOriginal("Bugle Shroom Poison", __instance.transform.Find("Mushroom Chubby").GetComponent<MeshFilter>().sharedMesh);
		}
	}

	public override void AnimationUpdated(string emoteName, CharacterAnimations __instance)
	{
		if (emoteName == "A_Scout_Land" && PlayRemoveAnimationPatch.item is not null)
		{
			PlayRemoveAnimationPatch.item.transform.Find("Mushroom Chubby").GetComponent<MeshFilter>().sharedMesh = MeshRegistry.GetOriginal("Bugle Shroom Poison");
		}
	}

	public override void AnimationTick()
	{
		if (PlayRemoveAnimationPatch.anim == "A_Scout_Use_Item")
		{
			// This is animTime / 1.2. For example, animTime 0.3 gives 0.25, which does not yet
			// pass the first stage.
			float modifier = 1f / (1.2f / PlayRemoveAnimationPatch.animTime);
			if (modifier > 0.25f && PlayRemoveAnimationPatch.item?.transform.Find("Mushroom Chubby").GetComponent<MeshFilter>().sharedMesh != MeshRegistry.Get("Bugle_Shroom_Poison_Eat_2") && PlayRemoveAnimationPatch.item is not null)
			{
				PlayRemoveAnimationPatch.item.transform.Find("Mushroom Chubby").GetComponent<MeshFilter>().sharedMesh = MeshRegistry.Get("Bugle_Shroom_Poison_Eat_2");
			}
			if (modifier > 0.5f && PlayRemoveAnimationPatch.item?.transform.Find("Mushroom Chubby").GetComponent<MeshFilter>().sharedMesh != MeshRegistry.Get("Bugle_Shroom_Poison_Eat_3") && PlayRemoveAnimationPatch.item is not null)
			{
				PlayRemoveAnimationPatch.item.transform.Find("Mushroom Chubby").GetComponent<MeshFilter>().sharedMesh = MeshRegistry.Get("Bugle_Shroom_Poison_Eat_3");
			}
			// Once past 0.75, the earlier two blocks have already run in the same tick, so this
			// last one decides the final mesh. The trailing null check is needed because a null
			// item makes the comparison true.
			if (modifier > 0.75f && PlayRemoveAnimationPatch.item?.transform.Find("Mushroom Chubby").GetComponent<MeshFilter>().sharedMesh != MeshRegistry.Get("Bugle_Shroom_Poison_Eat_4") && PlayRemoveAnimationPatch.item is not null)
			{
				PlayRemoveAnimationPatch.item.transform.Find("Mushroom Chubby").GetComponent<MeshFilter>().sharedMesh = MeshRegistry.Get("Bugle_Shroom_Poison_Eat_4");
			}
		}
	}
}
