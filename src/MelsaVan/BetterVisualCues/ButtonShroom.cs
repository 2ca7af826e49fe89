/*
 * Swaps the "Mushroom Normie (1)" mesh through three eaten stages while the use animation plays
 * and restores it on landing. Created stores the first mesh under "Button Shroom". AnimationTick
 * reads the shared PlayRemoveAnimationPatch state, and AnimationUpdated puts the stored mesh back
 * when "A_Scout_Land" fires.
 */
using UnityEngine;

namespace MelsaVan.BetterVisualCues;

public class ButtonShroom : ItemPatch
{
	public override string ItemName => "Mushroom Normie(";

	public override void Created(Item __instance)
	{
		if (MeshRegistry.GetOriginal("Button Shroom") == null)
		{
			// The slot is filled only while it is empty, so the first instance's mesh is the one
			// kept.
			MeshRegistry.SetOriginal("Button Shroom", __instance.transform.Find("Mushroom Normie (1)").GetComponent<MeshFilter>().sharedMesh);
		}
	}

	public override void AnimationUpdated(string emoteName, CharacterAnimations __instance)
	{
		if (emoteName == "A_Scout_Land" && PlayRemoveAnimationPatch.item is not null)
		{
			PlayRemoveAnimationPatch.item.transform.Find("Mushroom Normie (1)").GetComponent<MeshFilter>().sharedMesh = MeshRegistry.GetOriginal("Button Shroom");
		}
	}

	public override void AnimationTick()
	{
		if (PlayRemoveAnimationPatch.anim == "A_Scout_Use_Item")
		{
			// This is animTime / 1.2. For example, animTime 0.6 gives 0.5, which passes only the
			// 0.25 stage.
			float modifier = 1f / (1.2f / PlayRemoveAnimationPatch.animTime);
			if (modifier > 0.25f && PlayRemoveAnimationPatch.item?.transform.Find("Mushroom Normie (1)").GetComponent<MeshFilter>().sharedMesh != MeshRegistry.Get("Button_Shroom_Eat_2") && PlayRemoveAnimationPatch.item is not null)
			{
				PlayRemoveAnimationPatch.item.transform.Find("Mushroom Normie (1)").GetComponent<MeshFilter>().sharedMesh = MeshRegistry.Get("Button_Shroom_Eat_2");
			}
			if (modifier > 0.5f && PlayRemoveAnimationPatch.item?.transform.Find("Mushroom Normie (1)").GetComponent<MeshFilter>().sharedMesh != MeshRegistry.Get("Button_Shroom_Eat_3") && PlayRemoveAnimationPatch.item is not null)
			{
				PlayRemoveAnimationPatch.item.transform.Find("Mushroom Normie (1)").GetComponent<MeshFilter>().sharedMesh = MeshRegistry.Get("Button_Shroom_Eat_3");
			}
			// Every block whose threshold is passed runs in order on each tick, so past 0.75 the
			// mesh ends on Eat_4. A null item makes the comparison true, and the final null check
			// stops the assignment.
			if (modifier > 0.75f && PlayRemoveAnimationPatch.item?.transform.Find("Mushroom Normie (1)").GetComponent<MeshFilter>().sharedMesh != MeshRegistry.Get("Button_Shroom_Eat_4") && PlayRemoveAnimationPatch.item is not null)
			{
				PlayRemoveAnimationPatch.item.transform.Find("Mushroom Normie (1)").GetComponent<MeshFilter>().sharedMesh = MeshRegistry.Get("Button_Shroom_Eat_4");
			}
		}
	}
}
