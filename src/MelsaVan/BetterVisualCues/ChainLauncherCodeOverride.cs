/*
 * Jitters the chain launcher's parts while a use charges, and puts them back at fixed local
 * positions when the use is canceled.
 */
using Photon.Pun;
using UnityEngine;
namespace MelsaVan.BetterVisualCues;
public class ChainLauncherCodeOverride : BaseCodeOverride
{
    public override void BeingUsed(string ItemName, Item item, float progress)
    {
        // Each axis gets a random value in [-progress, progress] divided by 32, at most 0.025 at
        // progress 0.8. Offsets accumulate across calls until UseCanceled resets them.
        var offset = new Vector3(UnityEngine.Random.Range(-progress, progress) / 32, UnityEngine.Random.Range(-progress, progress) / 32, UnityEngine.Random.Range(-progress, progress) / 32);
        item.transform.Find("RopeCannon (1)").localPosition += offset;
        item.transform.Find("HideOnFire (1)").localPosition += offset;
    }
    public override void UseCanceled(string ItemName, Item item)
    {
        item.transform.Find("RopeCannon (1)").localPosition = new Vector3(0f, 0.179f, 0.461f);
        item.transform.Find("HideOnFire (1)").localPosition = new Vector3(0f, 0f, 0f);
    }
}
