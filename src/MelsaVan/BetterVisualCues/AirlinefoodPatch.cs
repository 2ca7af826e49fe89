/*
 * Swaps the airplane food's mesh in stages while it is eaten, and puts it back on landing. Created
 * stores the first mesh it sees under "Airline Food" in MeshRegistry. AnimationTick reads the
 * shared PlayRemoveAnimationPatch state (anim, animTime, item) to pick the stage. AnimationUpdated
 * restores the stored mesh, the rotation and the plastic cover when "A_Scout_Land" fires.
 */
using UnityEngine;

namespace MelsaVan.BetterVisualCues;

public class AirlinefoodPatch : ItemPatch
{
	public override string ItemName => "Airplane Food";

	public override void Created(Item __instance)
	{
		// Only the first created instance fills the slot, so later instances never overwrite the
		// uneaten mesh.
		if (MeshRegistry.GetOriginal("Airline Food") == null)
		{
			MeshRegistry.SetOriginal("Airline Food", __instance.transform.Find("airplane food (1)").GetComponent<MeshFilter>().sharedMesh);
		}
	}

	public override void AnimationUpdated(string emoteName, CharacterAnimations __instance)
	{
		if (emoteName == "A_Scout_Land")
		{
			// With no item the whole chain is skipped, so nothing is reactivated.
			PlayRemoveAnimationPatch.item?.transform.Find("airplane food (1)/plastic").gameObject.SetActive(value: true);
			if (PlayRemoveAnimationPatch.item is not null)
			{
				PlayRemoveAnimationPatch.item.transform.Find("airplane food (1)").GetComponent<MeshFilter>().sharedMesh = MeshRegistry.GetOriginal("Airline Food");
				PlayRemoveAnimationPatch.item.transform.Find("airplane food (1)").localRotation = Quaternion.Euler(323.41f, 180f, 90f);
			}
		}
	}

	public override void AnimationTick()
	{
		if (PlayRemoveAnimationPatch.anim == "A_Scout_Use_Item")
		{
			// This works out to animTime / 1.2, so animTime 0.6 gives 0.5.
			float modifier = 1f / (1.2f / PlayRemoveAnimationPatch.animTime);
			if (modifier > 0.25f && PlayRemoveAnimationPatch.item?.transform.Find("airplane food (1)/plastic").gameObject.activeInHierarchy == true)
			{
				PlayRemoveAnimationPatch.item.transform.Find("airplane food (1)/plastic").gameObject.SetActive(value: false);
			}
			// The stage checks do not exclude each other: past 0.75 this block and the next both
			// run every tick, and the later one leaves Eat_3. A null item makes this comparison
			// true, so the inner null check is what guards the assignment.
			if (modifier > 0.5f && PlayRemoveAnimationPatch.item?.transform.Find("airplane food (1)").GetComponent<MeshFilter>().sharedMesh != MeshRegistry.Get("Airlinefood_Eat_2"))
			{
				if (PlayRemoveAnimationPatch.item is not null)
				{
					PlayRemoveAnimationPatch.item.transform.Find("airplane food (1)").GetComponent<MeshFilter>().sharedMesh = MeshRegistry.Get("Airlinefood_Eat_2");
					PlayRemoveAnimationPatch.item.transform.Find("airplane food (1)").localRotation = Quaternion.Euler(270.41f, 0f, 0f);
				}
			}
			if (modifier > 0.75f && PlayRemoveAnimationPatch.item?.transform.Find("airplane food (1)").GetComponent<MeshFilter>().sharedMesh != MeshRegistry.Get("Airlinefood_Eat_3"))
			{
				if (PlayRemoveAnimationPatch.item is not null)
				{
					PlayRemoveAnimationPatch.item.transform.Find("airplane food (1)").GetComponent<MeshFilter>().sharedMesh = MeshRegistry.Get("Airlinefood_Eat_3");
					PlayRemoveAnimationPatch.item.transform.Find("airplane food (1)").localRotation = Quaternion.Euler(270.41f, 0f, 0f);
				}
			}
		}
	}
}
