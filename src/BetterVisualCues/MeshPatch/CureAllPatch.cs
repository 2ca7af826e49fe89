/*
 * Shows how many uses the Cure-All has left by swapping the jug mesh according to the
 * JungleSerumUses count. The same value-to-mesh mapping runs in three places: on creation from the
 * item's own data, after a finished use (which then sends the item's data to the other clients),
 * and in ItemDataUpdate from the instance data it is handed. It overrides no animation hook, so
 * the inherited use and cancel RPCs are its only animation behavior.
 */
using UnityEngine;
using Photon.Pun;

namespace BetterVisualCues.MeshPatch
{
    public class CureAllPatch : ItemPatch
    {
        public override string ItemName { get { return "Cure-All"; } }
        public override void Created(Item __instance)
        {
            // Items without the key keep their current mesh, and so do counts other than 2 and 1,
            // such as 3 or 0.
            if (__instance.HasData(DataEntryKey.JungleSerumUses))
            {
                if (__instance.GetData<OptionableIntItemData>(DataEntryKey.JungleSerumUses).Value == 2)
                {
                    __instance.transform.Find("Jug/Jug (1)").GetComponent<MeshFilter>().sharedMesh = MeshRegistry.Get("CureAll_2_Uses");
                    // Every swap sets the same local position, and no branch moves the jug back
                    // for other counts.
                    __instance.transform.Find("Jug/Jug (1)").localPosition = new Vector3(0, 0, -1);
                }
                else if (__instance.GetData<OptionableIntItemData>(DataEntryKey.JungleSerumUses).Value == 1)
                {
                    __instance.transform.Find("Jug/Jug (1)").GetComponent<MeshFilter>().sharedMesh = MeshRegistry.Get("CureAll_1_Use");
                    __instance.transform.Find("Jug/Jug (1)").localPosition = new Vector3(0, 0, -1);
                }
            }
        }
        public override void UsedFinished(Item __instance)
        {
            if (__instance.HasData(DataEntryKey.JungleSerumUses))
            {

                if (__instance.GetData<OptionableIntItemData>(DataEntryKey.JungleSerumUses).Value == 2)
                {
                    __instance.transform.Find("Jug/Jug (1)").GetComponent<MeshFilter>().sharedMesh = MeshRegistry.Get("CureAll_2_Uses");
                    __instance.transform.Find("Jug/Jug (1)").localPosition = new Vector3(0, 0, -1);
                }
                else if (__instance.GetData<OptionableIntItemData>(DataEntryKey.JungleSerumUses).Value == 1)
                {
                    __instance.transform.Find("Jug/Jug (1)").GetComponent<MeshFilter>().sharedMesh = MeshRegistry.Get("CureAll_1_Use");
                    __instance.transform.Find("Jug/Jug (1)").localPosition = new Vector3(0, 0, -1);
                }
            }
            // The RPC is sent after the if, so other clients receive the data even when
            // JungleSerumUses is absent; RpcTarget.Others skips this client, which already updated
            // its mesh above.
            __instance.view.RPC("SetItemInstanceDataRPC", RpcTarget.Others, __instance.data);
        }

        public override void ItemDataUpdate(ItemInstanceData instanceData, Item __instance)
        {
            if (instanceData.HasData(DataEntryKey.JungleSerumUses))
            {
                // The value is read straight from instanceData.data with a cast, so this follows
                // the passed-in data rather than the item's current data.
                if (((OptionableIntItemData)instanceData.data[DataEntryKey.JungleSerumUses]).Value == 2)
                {
                    __instance.transform.Find("Jug/Jug (1)").GetComponent<MeshFilter>().sharedMesh = MeshRegistry.Get("CureAll_2_Uses");
                    __instance.transform.Find("Jug/Jug (1)").localPosition = new Vector3(0, 0, -1);
                }
                else if (((OptionableIntItemData)instanceData.data[DataEntryKey.JungleSerumUses]).Value == 1)
                {
                    __instance.transform.Find("Jug/Jug (1)").GetComponent<MeshFilter>().sharedMesh = MeshRegistry.Get("CureAll_1_Use");
                    __instance.transform.Find("Jug/Jug (1)").localPosition = new Vector3(0, 0, -1);
                }
            }
        }
    }
}
