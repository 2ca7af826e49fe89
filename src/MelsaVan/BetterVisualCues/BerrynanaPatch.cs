/*
 * Shows a bitten Berrynana while it is eaten and restores it on landing. Created stores the first
 * mesh under "Berrynana". Past half of the use animation, AnimationTick swaps in "Berrynana_Eat_2"
 * and a three-slot material array whose inside material depends on the item's colour prefix.
 * AnimationUpdated undoes this on "A_Scout_Land" for any item not named with "Peel" that has at
 * least three materials.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace MelsaVan.BetterVisualCues;

public class BerrynanaPatch : ItemPatch
{
	public override string ItemName => "Berrynana";

	public override void Created(Item __instance)
	{
		if (MeshRegistry.GetOriginal("Berrynana") == null)
		{
			MeshRegistry.SetOriginal("Berrynana", __instance.transform.Find("Bananna Berry (1)").GetComponent<MeshFilter>().sharedMesh);
		}
	}

	public override void AnimationUpdated(string emoteName, CharacterAnimations __instance)
	{
		// A null item makes the Contains result null, which does not equal false, so the block is
		// skipped. The three-material test matches the array AnimationTick builds.
		if (emoteName == "A_Scout_Land" && PlayRemoveAnimationPatch.item?.name.Contains("Peel") == false && PlayRemoveAnimationPatch.item.transform.Find("Bananna Berry (1)").GetComponent<MeshRenderer>().materials.Length >= 3)
		{
			PlayRemoveAnimationPatch.item.transform.Find("Bananna Berry (1)/Leaves.002").localPosition = new Vector3(-0.0265f, -0.0117f, 0f);
			PlayRemoveAnimationPatch.item.transform.Find("Bananna Berry (1)").GetComponent<MeshFilter>().sharedMesh = MeshRegistry.GetOriginal("Berrynana");
			List<Material> list = new List<Material>();
			// Slot 2 holds the original outer material, so this single-entry list returns the
			// renderer to its uneaten look.
			list.Add(PlayRemoveAnimationPatch.item.transform.Find("Bananna Berry (1)").GetComponent<MeshRenderer>().materials[2]);
			PlayRemoveAnimationPatch.item.transform.Find("Bananna Berry (1)").GetComponent<MeshRenderer>().materials = list.ToArray();
			PlayRemoveAnimationPatch.item.transform.Find("Bananna Berry (1)").GetComponent<MeshRenderer>().sharedMaterials = list.ToArray();
			PlayRemoveAnimationPatch.item.transform.Find("Bananna Berry (1)").localPosition = new Vector3(-0.046f, -0.049f, -0.022f);
		}
	}

	public override void AnimationTick()
	{
		if (!(PlayRemoveAnimationPatch.anim == "A_Scout_Use_Item"))
		{
			return;
		}
		// This is animTime / 1.2. For example, animTime 0.6 gives exactly 0.5, which does not pass
		// the next test.
		float modifier = 1f / (1.2f / PlayRemoveAnimationPatch.animTime);
		if (!(modifier > 0.5f))
		{
			return;
		}
		// A length of 1 marks a fruit that has not been changed yet. After the swap the length is
		// 3, so this block runs once until the landing reset.
		if (PlayRemoveAnimationPatch.item?.transform.Find("Bananna Berry (1)").GetComponent<MeshRenderer>().materials.Length == 1)
		{
			PlayRemoveAnimationPatch.item.transform.Find("Bananna Berry (1)").GetComponent<MeshFilter>().sharedMesh = MeshRegistry.Get("Berrynana_Eat_2");
			List<Material> list = PlayRemoveAnimationPatch.item.transform.Find("Bananna Berry (1)").GetComponent<MeshRenderer>().materials.ToList();
			Material material = null;
			if (PlayRemoveAnimationPatch.item.name.StartsWith("Berrynana Blue"))
			{
				material = MaterialRegistry.GetMaterial("M_BananaBlue_Inside");
			}
			else if (PlayRemoveAnimationPatch.item.name.StartsWith("Berrynana Yellow"))
			{
				material = MaterialRegistry.GetMaterial("M_Banana_Inside");
			}
			else if (PlayRemoveAnimationPatch.item.name.StartsWith("Berrynana Brown"))
			{
				material = MaterialRegistry.GetMaterial("M_BananaBrown_Inside");
			}
			else if (PlayRemoveAnimationPatch.item.name.StartsWith("Berrynana Pink"))
			{
				material = MaterialRegistry.GetMaterial("M_BananaPink_Inside");
			}
			// If the name matches none of the four prefixes, material stays null and null is added
			// as it is.
			list.Add(material);
			list.Add(PlayRemoveAnimationPatch.item.transform.Find("Bananna Berry (1)").GetComponent<MeshRenderer>().materials[0]);
			// Starting from [outer], the two adds give [outer, inside, outer]. Copying slot 1 to
			// slot 0 then gives [inside, inside, outer], the layout the landing reset reads slot 2
			// from.
			list[0] = list[1];
			PlayRemoveAnimationPatch.item.transform.Find("Bananna Berry (1)").GetComponent<MeshRenderer>().sharedMaterials = list.ToArray();
			PlayRemoveAnimationPatch.item.transform.Find("Bananna Berry (1)").GetComponent<MeshRenderer>().materials = list.ToArray();
			PlayRemoveAnimationPatch.item.transform.Find("Bananna Berry (1)").localPosition = new Vector3(-0.046f, -0.149f, -0.022f);
			PlayRemoveAnimationPatch.item.transform.Find("Bananna Berry (1)/Leaves.002").localPosition = new Vector3(-0.0265f, -0.0117f, 0.1f);
		}
	}
}
