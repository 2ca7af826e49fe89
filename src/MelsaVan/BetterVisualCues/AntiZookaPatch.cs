/*
 * Shows the AntiZooka's remaining StickyAmmo as sphere clones on the shell. Created swaps in the
 * "Anti_Zooka_New" mesh and builds the spheres. UsedFinished and ItemDataUpdate first destroy
 * every child named "AmmoSphere", then rebuild from the current value. UsedFinished also sends the
 * item data to the other clients by RPC. Each clone is copied from the "AntiSphere" child, which
 * keeps its own name and so is not cleared.
 */
using UnityEngine;

namespace MelsaVan.BetterVisualCues;

public class AntiZookaPatch : ItemPatch
{
	public override string ItemName => "AntiZooka";

	public override void Created(Item __instance)
	{
		__instance.transform.Find("Anti-Zooka").GetComponent<MeshFilter>().sharedMesh = MeshRegistry.Get("Anti_Zooka_New");
		// Items without StickyAmmo still get the new mesh but no spheres.
		if (!__instance.HasData(DataEntryKey.StickyAmmo))
		{
			return;
		}
		// The three tests build on one another. Value 3 spawns spheres at local y 2.5, 2.91 and
		// 3.27. Value 2 spawns only the upper two, value 1 only the 3.27 one, and 0 or below none.
		// A value above 3 gives just the upper two, because this first block needs exactly 3.
		if (__instance.GetData<OptionableIntItemData>(DataEntryKey.StickyAmmo).Value == 3)
		{
			Transform ammoSphere = Object.Instantiate(__instance.transform.Find("Anti-Zooka/Shell/AntiSphere"), __instance.transform.Find("Anti-Zooka/Shell"));
			ammoSphere.localScale = new Vector3(0.4f, 0.4f, 0.4f);
			ammoSphere.localPosition = new Vector3(-0.017f, 2.5f, 0.125f);
			ammoSphere.localRotation = Quaternion.identity;
			// This name is what the clearing loops match on.
			ammoSphere.name = "AmmoSphere";
		}
		if (__instance.GetData<OptionableIntItemData>(DataEntryKey.StickyAmmo).Value >= 2)
		{
			Transform ammoSphere = Object.Instantiate(__instance.transform.Find("Anti-Zooka/Shell/AntiSphere"), __instance.transform.Find("Anti-Zooka/Shell"));
			ammoSphere.localScale = new Vector3(0.4f, 0.4f, 0.4f);
			ammoSphere.localPosition = new Vector3(-0.017f, 2.91f, 0.15f);
			ammoSphere.localRotation = Quaternion.identity;
			ammoSphere.name = "AmmoSphere";
		}
		if (__instance.GetData<OptionableIntItemData>(DataEntryKey.StickyAmmo).Value >= 1)
		{
			Transform ammoSphere = Object.Instantiate(__instance.transform.Find("Anti-Zooka/Shell/AntiSphere"), __instance.transform.Find("Anti-Zooka/Shell"));
			ammoSphere.localScale = new Vector3(0.4f, 0.4f, 0.4f);
			ammoSphere.localPosition = new Vector3(-0.017f, 3.27f, 0.125f);
			ammoSphere.localRotation = Quaternion.identity;
			ammoSphere.name = "AmmoSphere";
		}
	}

	public override void UsedFinished(Item __instance)
	{
		// Object.Destroy takes effect at the end of the frame, so childCount and the child indices
		// stay stable while this loop runs.
		for (int i = 0; i < __instance.transform.Find("Anti-Zooka/Shell").childCount; i++)
		{
			if (__instance.transform.Find("Anti-Zooka/Shell").GetChild(i).name == "AmmoSphere")
			{
				Object.Destroy(__instance.transform.Find("Anti-Zooka/Shell").GetChild(i).gameObject);
			}
		}
		// The rebuild comes after the clear. Without the clear, each use would stack new spheres
		// on top of the old ones.
		if (__instance.HasData(DataEntryKey.StickyAmmo))
		{
			if (__instance.GetData<OptionableIntItemData>(DataEntryKey.StickyAmmo).Value == 3)
			{
				Transform ammoSphere = Object.Instantiate(__instance.transform.Find("Anti-Zooka/Shell/AntiSphere"), __instance.transform.Find("Anti-Zooka/Shell"));
				ammoSphere.localScale = new Vector3(0.4f, 0.4f, 0.4f);
				ammoSphere.localPosition = new Vector3(-0.017f, 2.5f, 0.125f);
				ammoSphere.localRotation = Quaternion.identity;
				ammoSphere.name = "AmmoSphere";
			}
			if (__instance.GetData<OptionableIntItemData>(DataEntryKey.StickyAmmo).Value >= 2)
			{
				Transform ammoSphere = Object.Instantiate(__instance.transform.Find("Anti-Zooka/Shell/AntiSphere"), __instance.transform.Find("Anti-Zooka/Shell"));
				ammoSphere.localScale = new Vector3(0.4f, 0.4f, 0.4f);
				ammoSphere.localPosition = new Vector3(-0.017f, 2.91f, 0.15f);
				ammoSphere.localRotation = Quaternion.identity;
				ammoSphere.name = "AmmoSphere";
			}
			if (__instance.GetData<OptionableIntItemData>(DataEntryKey.StickyAmmo).Value >= 1)
			{
				Transform ammoSphere = Object.Instantiate(__instance.transform.Find("Anti-Zooka/Shell/AntiSphere"), __instance.transform.Find("Anti-Zooka/Shell"));
				ammoSphere.localScale = new Vector3(0.4f, 0.4f, 0.4f);
				ammoSphere.localPosition = new Vector3(-0.017f, 3.27f, 0.125f);
				ammoSphere.localRotation = Quaternion.identity;
				ammoSphere.name = "AmmoSphere";
			}
		}
		// Sends this item's current data to the other clients through the SetItemInstanceDataRPC
		// call.
		__instance.view.RPC("SetItemInstanceDataRPC", Photon.Pun.RpcTarget.Others, __instance.data);
	}

	public override void ItemDataUpdate(ItemInstanceData instanceData, Item __instance)
	{
		// Uses the same clear-then-rebuild order as UsedFinished, but takes the ammo count from
		// the incoming instanceData instead of the item's own data.
		for (int i = 0; i < __instance.transform.Find("Anti-Zooka/Shell").childCount; i++)
		{
			if (__instance.transform.Find("Anti-Zooka/Shell").GetChild(i).name == "AmmoSphere")
			{
				Object.Destroy(__instance.transform.Find("Anti-Zooka/Shell").GetChild(i).gameObject);
			}
		}
		if (!instanceData.HasData(DataEntryKey.StickyAmmo))
		{
			return;
		}
		// The stored entry is cast directly, so an entry of another type throws
		// InvalidCastException.
		if (((OptionableIntItemData)instanceData.data[DataEntryKey.StickyAmmo]).Value == 3)
		{
			Transform ammoSphere = Object.Instantiate(__instance.transform.Find("Anti-Zooka/Shell/AntiSphere"), __instance.transform.Find("Anti-Zooka/Shell"));
			ammoSphere.localScale = new Vector3(0.4f, 0.4f, 0.4f);
			ammoSphere.localPosition = new Vector3(-0.017f, 2.5f, 0.125f);
			ammoSphere.localRotation = Quaternion.identity;
			ammoSphere.name = "AmmoSphere";
		}
		if (((OptionableIntItemData)instanceData.data[DataEntryKey.StickyAmmo]).Value >= 2)
		{
			Transform ammoSphere = Object.Instantiate(__instance.transform.Find("Anti-Zooka/Shell/AntiSphere"), __instance.transform.Find("Anti-Zooka/Shell"));
			ammoSphere.localScale = new Vector3(0.4f, 0.4f, 0.4f);
			ammoSphere.localPosition = new Vector3(-0.017f, 2.91f, 0.15f);
			ammoSphere.localRotation = Quaternion.identity;
			ammoSphere.name = "AmmoSphere";
		}
		if (((OptionableIntItemData)instanceData.data[DataEntryKey.StickyAmmo]).Value >= 1)
		{
			Transform ammoSphere = Object.Instantiate(__instance.transform.Find("Anti-Zooka/Shell/AntiSphere"), __instance.transform.Find("Anti-Zooka/Shell"));
			ammoSphere.localScale = new Vector3(0.4f, 0.4f, 0.4f);
			ammoSphere.localPosition = new Vector3(-0.017f, 3.27f, 0.125f);
			ammoSphere.localRotation = Quaternion.identity;
			ammoSphere.name = "AmmoSphere";
		}
	}
}
