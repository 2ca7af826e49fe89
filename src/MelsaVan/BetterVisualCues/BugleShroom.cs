/*
 * Swaps the "Mushroom Chubby" mesh through three eaten stages during the use animation and
 * restores it on landing. Created stores the first mesh under "Bugle Shroom". AnimationTick reads
 * the shared PlayRemoveAnimationPatch state to choose the stage, and AnimationUpdated puts the
 * stored mesh back on "A_Scout_Land".
 */
using UnityEngine;

namespace MelsaVan.BetterVisualCues;

public class BugleShroom : ItemPatch
{
	public override string ItemName => "Mushroom Lace(";

	public override void Created(Item __instance)
	{
		if (MeshRegistry.GetOriginal("Bugle Shroom") == null)
		{
			// Only the first created instance sets the original, so later ones cannot replace it.
			MeshRegistry.SetOriginal("Bugle Shroom", __instance.transform.Find("Mushroom Chubby").GetComponent<MeshFilter>().sharedMesh);
		}
	}

	public override void AnimationUpdated(string emoteName, CharacterAnimations __instance)
	{
		if (emoteName == "A_Scout_Land" && PlayRemoveAnimationPatch.item is not null)
		{
			PlayRemoveAnimationPatch.item.transform.Find("Mushroom Chubby").GetComponent<MeshFilter>().sharedMesh = MeshRegistry.GetOriginal("Bugle Shroom");
		}
	}

	public override void AnimationTick()
	{
		if (PlayRemoveAnimationPatch.anim == "A_Scout_Use_Item")
		{
			// This is animTime / 1.2. For example, animTime 0.9 gives 0.75, just short of the last
			// stage.
			float modifier = 1f / (1.2f / PlayRemoveAnimationPatch.animTime);
			// The stages do not exclude each other: past 0.75 all three blocks run each tick in
			// order and end on Eat_4. A null item makes the comparison true, which is why the
			// trailing null check is needed.
			if (modifier > 0.25f && PlayRemoveAnimationPatch.item?.transform.Find("Mushroom Chubby").GetComponent<MeshFilter>().sharedMesh != MeshRegistry.Get("Bugle_Shroom_Eat_2") && PlayRemoveAnimationPatch.item is not null)
			{
				PlayRemoveAnimationPatch.item.transform.Find("Mushroom Chubby").GetComponent<MeshFilter>().sharedMesh = MeshRegistry.Get("Bugle_Shroom_Eat_2");
			}
			if (modifier > 0.5f && PlayRemoveAnimationPatch.item?.transform.Find("Mushroom Chubby").GetComponent<MeshFilter>().sharedMesh != MeshRegistry.Get("Bugle_Shroom_Eat_3") && PlayRemoveAnimationPatch.item is not null)
			{
				PlayRemoveAnimationPatch.item.transform.Find("Mushroom Chubby").GetComponent<MeshFilter>().sharedMesh = MeshRegistry.Get("Bugle_Shroom_Eat_3");
			}
			if (modifier > 0.75f && PlayRemoveAnimationPatch.item?.transform.Find("Mushroom Chubby").GetComponent<MeshFilter>().sharedMesh != MeshRegistry.Get("Bugle_Shroom_Eat_4") && PlayRemoveAnimationPatch.item is not null)
			{
				PlayRemoveAnimationPatch.item.transform.Find("Mushroom Chubby").GetComponent<MeshFilter>().sharedMesh = MeshRegistry.Get("Bugle_Shroom_Eat_4");
			}
		}
	}
}
