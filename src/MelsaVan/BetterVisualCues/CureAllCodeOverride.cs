/*
 * Shows how much the Cure-All jug has left by swapping its mesh, and keeps that picture in step on
 * every client through SetItemInstanceDataRPC broadcasts. A count of 2 or 1 picks the matching
 * mesh and moves the jug to local z -1. Any other count leaves the mesh untouched.
 */
using Photon.Pun;
using UnityEngine;
namespace MelsaVan.BetterVisualCues;
public class CureAllCodeOverride : BaseCodeOverride
{
    public override void Created(string ItemName, Item item)
    {
        if (item.HasData(DataEntryKey.ItemUses))
        {
            if (item.GetData<OptionableIntItemData>(DataEntryKey.ItemUses).Value == 2)
            {
                var submesh = MeshRegistry.Get("CureAll_2_Uses");
                item.transform.Find("Jug/Jug (1)").GetComponent<MeshFilter>().sharedMesh = submesh;
                item.transform.Find("Jug/Jug (1)").localPosition = new Vector3(0f, 0f, -1.0f);
            } else if (item.GetData<OptionableIntItemData>(DataEntryKey.ItemUses).Value == 1)
            {
                var submesh = MeshRegistry.Get("CureAll_1_Use");
                item.transform.Find("Jug/Jug (1)").GetComponent<MeshFilter>().sharedMesh = submesh;
                item.transform.Find("Jug/Jug (1)").localPosition = new Vector3(0f, 0f, -1.0f);
            }
        }
    }
    public override void UsedFinished(string ItemName, Item item)
    {
        item.view.RPC("SetItemInstanceDataRPC", RpcTarget.All, item.data);
    }
    public override void SecondaryUsedFinished(string ItemName, Item item)
    {
        ((OptionableIntItemData)item.data.data[DataEntryKey.ItemUses]).Value -= 1;
        item.view.RPC("SetItemInstanceDataRPC", RpcTarget.All, item.data);
        ((OptionableIntItemData)item.data.data[DataEntryKey.ItemUses]).Value += 1;
    }
    public override void ItemDataUpdated(string ItemName, ItemInstanceData instanceData, Item item)
    {
        // Uses the incoming instanceData, because the patch calls this before
        // SetItemInstanceDataRPC stores it.
        if (instanceData.HasData(DataEntryKey.ItemUses))
        {
            if (((OptionableIntItemData)instanceData.data[DataEntryKey.ItemUses]).Value == 2)
            {
                var submesh = MeshRegistry.Get("CureAll_2_Uses");
                item.transform.Find("Jug/Jug (1)").GetComponent<MeshFilter>().sharedMesh = submesh;
                item.transform.Find("Jug/Jug (1)").localPosition = new Vector3(0f, 0f, -1.0f);
            }
            else if (((OptionableIntItemData)instanceData.data[DataEntryKey.ItemUses]).Value == 1)
            {
                var submesh = MeshRegistry.Get("CureAll_1_Use");
                item.transform.Find("Jug/Jug (1)").GetComponent<MeshFilter>().sharedMesh = submesh;
                item.transform.Find("Jug/Jug (1)").localPosition = new Vector3(0f, 0f, -1.0f);
            }
        }
    }
}
