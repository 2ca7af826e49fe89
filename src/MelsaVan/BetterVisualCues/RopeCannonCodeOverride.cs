/*
 * Jitters the rope cannon's parts while a use charges, and restores fixed local positions on
 * cancel.
 */
using Photon.Pun;
using UnityEngine;
namespace MelsaVan.BetterVisualCues;
public class RopeCannonCodeOverride : BaseCodeOverride
{
    public override void BeingUsed(string ItemName, Item item, float progress)
    {
        // Each axis gets a random offset in [-progress, progress]/32, at most 0.03125 at progress
        // 1. Offsets add to the current position, so they build up until UseCanceled resets them.
        var offset = new Vector3(UnityEngine.Random.Range(-progress, progress) / 32, UnityEngine.Random.Range(-progress, progress) / 32, UnityEngine.Random.Range(-progress, progress) / 32);
        item.transform.Find("RopeCannon").localPosition += offset;
        item.transform.Find("HideOnFire").localPosition += offset;
    }
    public override void UseCanceled(string ItemName, Item item)
    {
        item.transform.Find("RopeCannon").localPosition = new Vector3(0f, 0.179f, 0.461f);
        item.transform.Find("HideOnFire").localPosition = new Vector3(0f, 0f, 0f);
    }
}
