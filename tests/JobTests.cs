/*
 * Checks each job of the plug-in end to end with the World fixture: items are spawned, driven
 * through the game's use, cancel, finish and RPC entry points, then read back. Assertions cover
 * meshes, materials, positions, camera shakes, sent RPCs and the visual-cue events collected by
 * Sent(). The last test unloads the plug-in and loads it again before it ends.
 */
using ExitGames.Client.Photon;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;
using Xunit;
namespace MelsaVan.BetterVisualCues.Tests;
/// <summary>
/// One test a job, through the plug-in as BepInEx loads it and the game calls it.
/// </summary>
public class JobTests : World
{
    /// <summary>
    /// Payload the box's use events carry: a JSON object naming the third-person use animation.
    /// </summary>
    const string BoxUse = "{\"ThirdPersonUseAnim\":\"A_Scout_Use_Box\"}";

    [Fact]
    public void LoadingThePluginReadsDefinitionsAndBundlesRegistersOverridesAndPatchesTheGame()
    {
        var item = Spawn(AntiZooka(3));
        Assert.Equal("Anti_Zooka_New", MeshOf(item, "Anti-Zooka"));
        // Three uses give three spheres, from the lowest at 2.5 up to 3.27.
        Assert.Equal(new[] { 2.5f, 2.91f, 3.27f }, SphereHeights(item));
    }

    [Fact]
    public void SpawnRunsTheCreatedStepsAndTheOverride()
    {
        var box = Spawn(Box("Box"));
        // The Lid mesh from before the override is recorded under the item name, while the spawned
        // box shows the override's mesh.
        Assert.Equal("Lid_Closed", MeshRegistry.GetOriginal("Box")!.name);
        Assert.Equal("Test_Lid_Open", MeshOf(box, "Lid"));
        Assert.Same(PaintCanRed, MaterialsOf(box, "Body")[2]);
        Assert.Equal("Test_Skin_Mesh", box.transform.Find("Skin")!.GetComponent<SkinnedMeshRenderer>()!.sharedMesh!.name);
        var cureAll = Spawn(CureAll(2));
        // Two uses pick the two-use jug mesh and move it to z -1.
        Assert.Equal("CureAll_2_Uses", MeshOf(cureAll, "Jug/Jug (1)"));
        Assert.Equal(-1f, PositionOf(cureAll, "Jug/Jug (1)").z);
    }

    [Fact]
    public void PrimaryUseInProgressRunsTimedStepsSendsTheUseEventAndShakesTheRopeCannon()
    {
        var box = Spawn(Box("Box"));
        UseAt(box, 0.5f);
        Assert.False(box.transform.Find("Lid")!.gameObject.activeInHierarchy);
        // Halfway through the use the lid is hidden, and exactly one start-of-use cue with the box
        // payload has gone out.
        Assert.Equal(new[] { (VisualCueEventType.PLAY_USE_ANIM, BoxUse) }, Sent());
        var ropeCannon = Spawn(Launcher("RopeCannon", ""));
        UseAt(ropeCannon, 0.64f);
        Assert.NotEqual(0.179f, PositionOf(ropeCannon, "RopeCannon").y);
    }

    [Fact]
    public void FinishedPrimaryUseShowsTheSpentAmmoThroughTheItemDataRpcAndSendsTheStopEvent()
    {
        var item = Spawn(AntiZooka(3));
        // A short use time lets the loop finish in a few calls.
        item.usingTimePrimary = 0.1f;
        while (!item.finishedCast)
        {
            item.ContinueUsePrimary();
        }
        // One use spent removes the lowest sphere at 2.5 and keeps the two above it.
        Assert.Equal(new[] { 2.91f, 3.27f }, SphereHeights(item));
        var rpc = Assert.Single(item.view.SentRpcs);
        Assert.Equal(("SetItemInstanceDataRPC", RpcTarget.All), (rpc.Method, rpc.Target));
        // Finishing sends the stop cue last, with an empty JSON payload.
        Assert.Equal((VisualCueEventType.CANCEL_USE_ANIM, "{}"), Sent()[^1]);
    }

    [Fact]
    public void CancelledPrimaryUsePutsBackTheOriginalMeshAndTheChainLauncherAtRest()
    {
        var box = Spawn(Box("Box"));
        UseAt(box, 0.3f);
        box.CancelUsePrimary();
        // Cancelling puts back the Lid mesh recorded at spawn.
        Assert.Equal("Lid_Closed", MeshOf(box, "Lid"));
        Assert.Equal((VisualCueEventType.CANCEL_USE_ANIM, "{}"), Sent()[^1]);
        var chainLauncher = Spawn(Launcher("ChainLauncher", " (1)"));
        UseAt(chainLauncher, 0.64f);
        UseAt(chainLauncher, 0.64f);
        chainLauncher.CancelUsePrimary();
        // After two moved frames the cancel returns RopeCannon (1) to its rest position and
        // HideOnFire (1) to zero.
        Assert.Equal(new Vector3(0f, 0.179f, 0.461f), PositionOf(chainLauncher, "RopeCannon (1)"));
        Assert.Equal(new Vector3(0f, 0f, 0f), PositionOf(chainLauncher, "HideOnFire (1)"));
    }

    [Fact]
    public void SecondaryUseRunsItsStepsAndEventsAndCureAllBroadcastsOneUseFewer()
    {
        var box = Spawn(Box("Box"));
        SecondaryUseAt(box, 0.3f);
        Assert.Equal(Quaternion.Euler(0f, 90f, 0f), box.transform.Find("Lid")!.localRotation);
        box.CancelUseSecondary();
        // The secondary step turns the lid 90 degrees about y, and the cancel moves it to (1, 2,
        // 3).
        Assert.Equal(new Vector3(1f, 2f, 3f), PositionOf(box, "Lid"));
        var cureAll = Spawn(CureAll(2));
        SecondaryUseAt(cureAll, 0.3f);
        cureAll.FinishCastSecondary();
        var rpc = Assert.Single(cureAll.view.SentRpcs);
        // The RPC carries 1 use while the item's own data below still reads 2.
        Assert.Equal(1, ((OptionableIntItemData)((ItemInstanceData)rpc.Parameters[0]).data[DataEntryKey.ItemUses]).Value);
        Assert.Equal(2, cureAll.GetData<OptionableIntItemData>(DataEntryKey.ItemUses).Value);
        Assert.Equal(new[]
        {
            (VisualCueEventType.PLAY_SECONDARY_USE_ANIM, BoxUse),
            (VisualCueEventType.CANCEL_SECONDARY_USE_ANIM, "{}"),
            (VisualCueEventType.PLAY_SECONDARY_USE_ANIM, "{\"ThirdPersonUseAnim\":\"A_Scout_Use_Item\"}"),
            (VisualCueEventType.CANCEL_SECONDARY_USE_ANIM, "{}"),
        }, Sent());
    }

    [Fact]
    public void ItemDataFromAnotherClientRebuildsTheSpheresAndTheJug()
    {
        var antiZooka = Spawn(AntiZooka(3));
        antiZooka.SetItemInstanceDataRPC(Uses(1));
        Assert.Equal(new[] { 3.27f }, SphereHeights(antiZooka));
        var cureAll = Spawn(CureAll(2));
        cureAll.SetItemInstanceDataRPC(Uses(1));
        Assert.Equal("CureAll_1_Use", MeshOf(cureAll, "Jug/Jug (1)"));
    }

    [Fact]
    public void TheItemShakeIsReplacedByOneThatKeepsSteadyAcrossFrameRates()
    {
        var item = Spawn(Launcher("RopeCannon", ""));
        var vfx = item.gameObject.AddComponent<ItemVFX>();
        vfx.item = item;
        vfx.shakeAmount = 2f;
        item.castProgress = 0.25f;
        Time.deltaTime = 1f / 30f;
        vfx.Shake();
        var shake = Assert.Single(GamefeelHandler.instance.PerlinShakes);
        Assert.Equal(1f, shake.amount, 5);
        Assert.Equal((0.2f, 15f), (shake.duration, shake.scale));
        Assert.Equal(0.25f, vfx.castProgress);
    }

    [Fact]
    public void VisualCuesGoToTheOtherPlayersAndOnesReceivedPlayOnTheSendersCharacter()
    {
        UseAt(Spawn(Box("Box")), 0.3f);
        var sent = Assert.Single(PhotonNetwork.RaisedEvents);
        // Cues go out under code 187 to the other players only, as an array of the int cue type
        // and the payload.
        Assert.Equal((187, ReceiverGroup.Others), (sent.Code, sent.Options.Receivers));
        Assert.Equal(new object[] { (int)VisualCueEventType.PLAY_USE_ANIM, BoxUse }, (object[])sent.Content!);
        PhotonNetwork.NetworkingClient.OnEvent(new EventData { Code = 187, Sender = 2, CustomData = new object[] { (int)VisualCueEventType.PLAY_USE_ANIM, BoxUse } });
        Assert.Equal("A_Scout_Use_Box", RemoteAnimation());
        PhotonNetwork.NetworkingClient.OnEvent(new EventData { Code = 187, Sender = 2, CustomData = new object[] { (int)VisualCueEventType.CANCEL_USE_ANIM, "{}" } });
        // The stop cue returns the sender's character to A_Scout_Land.
        Assert.Equal("A_Scout_Land", RemoteAnimation());
    }

    [Fact]
    public void UnloadingThePluginLeavesNoItemSupported()
    {
        UnloadPlugin();
        Assert.False(AnimationHandler.IsItemSupported("AntiZooka"));
        var item = Spawn(AntiZooka(3));
        Assert.Null(MeshOf(item, "Anti-Zooka"));
        // Loads the plug-in back so that the loaded state is restored.
        LoadPlugin();
    }
}
