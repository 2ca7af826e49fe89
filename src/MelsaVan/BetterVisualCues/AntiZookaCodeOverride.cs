/*
 * Gives the Anti-Zooka item a replacement mesh and shows its remaining uses as small sphere copies
 * inside the shell. On creation it swaps the mesh and adds AmmoSphere clones of the shell's
 * AntiSphere according to the use count. When a use finishes, it broadcasts the item data so every
 * client runs SetItemInstanceDataRPC, whose prefix patch hands the data on to AnimationHandler.
 * ItemDataUpdated deletes the old AmmoSphere clones and rebuilds them from the incoming data, so
 * the spheres follow the use counter on each client.
 */
using Photon.Pun;
using UnityEngine;
namespace MelsaVan.BetterVisualCues;
public class AntiZookaCodeOverride : BaseCodeOverride
{
    public override void Created(string ItemName, Item item)
    {
        var submesh = MeshRegistry.Get("Anti_Zooka_New");
        var antiZooka = item.transform.Find("Anti-Zooka");
        // sharedMesh swaps the mesh asset on the filter without making a per-object copy of it.
        antiZooka.GetComponent<MeshFilter>().sharedMesh = submesh;
        if (item.HasData(DataEntryKey.ItemUses))
        {
            // The three checks stack rather than exclude each other. A count of 3 fires all three
            // blocks, placing spheres at heights 2.5, 2.91 and 3.27. A count of 2 fires the last
            // two, a count of 1 only the top one, and 0 adds none.
            if (item.GetData<OptionableIntItemData>(DataEntryKey.ItemUses).Value == 3)
            {
                var antiSphere = item.transform.Find("Anti-Zooka/Shell/AntiSphere");
                // Cloned under Shell and renamed AmmoSphere so that ItemDataUpdated can find and
                // remove it later, while the template AntiSphere stays in place.
                var ammoSphere = GameObject.Instantiate(antiSphere, item.transform.Find("Anti-Zooka/Shell"));
                ammoSphere.localScale = new Vector3(0.4f, 0.4f, 0.4f);
                ammoSphere.localPosition = new Vector3(-0.017f, 2.5f, 0.125f);
                ammoSphere.localRotation = Quaternion.identity;
                ammoSphere.name = "AmmoSphere";
            }
            if (item.GetData<OptionableIntItemData>(DataEntryKey.ItemUses).Value >= 2)
            {
                var antiSphere = item.transform.Find("Anti-Zooka/Shell/AntiSphere");
                var ammoSphere = GameObject.Instantiate(antiSphere, item.transform.Find("Anti-Zooka/Shell"));
                ammoSphere.localScale = new Vector3(0.4f, 0.4f, 0.4f);
                ammoSphere.localPosition = new Vector3(-0.017f, 2.91f, 0.15f);
                ammoSphere.localRotation = Quaternion.identity;
                ammoSphere.name = "AmmoSphere";
            }
            if (item.GetData<OptionableIntItemData>(DataEntryKey.ItemUses).Value >= 1)
            {
                var antiSphere = item.transform.Find("Anti-Zooka/Shell/AntiSphere");
                var ammoSphere = GameObject.Instantiate(antiSphere, item.transform.Find("Anti-Zooka/Shell"));
                ammoSphere.localScale = new Vector3(0.4f, 0.4f, 0.4f);
                ammoSphere.localPosition = new Vector3(-0.017f, 3.27f, 0.125f);
                ammoSphere.localRotation = Quaternion.identity;
                ammoSphere.name = "AmmoSphere";
            }
        }
    }
    public override void UsedFinished(string ItemName, Item item)
    {
        // Sends the item's current data to all clients. The prefix patch on SetItemInstanceDataRPC
        // then passes it to AnimationHandler before the game applies it.
        item.view.RPC("SetItemInstanceDataRPC", RpcTarget.All, item.data);
    }
    public override void ItemDataUpdated(string ItemName, ItemInstanceData instanceData, Item item)
    {
        // Object.Destroy takes effect at the end of the frame, so the children stay in place
        // during this loop and the indices remain valid. The new clones below are added alongside
        // the ones about to be removed.
        for (int i = 0; i < item.transform.Find("Anti-Zooka/Shell").childCount; i++)
        {
            if (item.transform.Find("Anti-Zooka/Shell").GetChild(i).name == "AmmoSphere")
            {
                Object.Destroy(item.transform.Find("Anti-Zooka/Shell").GetChild(i).gameObject);
            }
        }
        // Reads the incoming instanceData rather than item.data, because this runs from a prefix
        // before the RPC has stored the new values.
        if (instanceData.HasData(DataEntryKey.ItemUses))
        {
            if (((OptionableIntItemData)instanceData.data[DataEntryKey.ItemUses]).Value == 3)
            {
                var antiSphere = item.transform.Find("Anti-Zooka/Shell/AntiSphere");
                var ammoSphere = GameObject.Instantiate(antiSphere, item.transform.Find("Anti-Zooka/Shell"));
                ammoSphere.localScale = new Vector3(0.4f, 0.4f, 0.4f);
                ammoSphere.localPosition = new Vector3(-0.017f, 2.5f, 0.125f);
                ammoSphere.localRotation = Quaternion.identity;
                ammoSphere.name = "AmmoSphere";
            }
            if (((OptionableIntItemData)instanceData.data[DataEntryKey.ItemUses]).Value >= 2)
            {
                var antiSphere = item.transform.Find("Anti-Zooka/Shell/AntiSphere");
                var ammoSphere = GameObject.Instantiate(antiSphere, item.transform.Find("Anti-Zooka/Shell"));
                ammoSphere.localScale = new Vector3(0.4f, 0.4f, 0.4f);
                ammoSphere.localPosition = new Vector3(-0.017f, 2.91f, 0.15f);
                ammoSphere.localRotation = Quaternion.identity;
                ammoSphere.name = "AmmoSphere";
            }
            if (((OptionableIntItemData)instanceData.data[DataEntryKey.ItemUses]).Value >= 1)
            {
                var antiSphere = item.transform.Find("Anti-Zooka/Shell/AntiSphere");
                var ammoSphere = GameObject.Instantiate(antiSphere, item.transform.Find("Anti-Zooka/Shell"));
                ammoSphere.localScale = new Vector3(0.4f, 0.4f, 0.4f);
                ammoSphere.localPosition = new Vector3(-0.017f, 3.27f, 0.125f);
                ammoSphere.localRotation = Quaternion.identity;
                ammoSphere.name = "AmmoSphere";
            }
        }
    }
}
