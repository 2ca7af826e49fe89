/*
 * Pins down the rules the jobs depend on, one fact or theory per rule, with related cases side by
 * side. They cover which definition matches an item, the progress window of timed steps, when cues
 * are sent and how the use hooks are gated. They also cover tag-shared originals, material and
 * bone handling, random offsets, ammo and jug display, done sounds and which received events are
 * ignored. World supplies spawning, the players and the read-back helpers.
 */
using System;
using System.IO;
using System.Linq;
using ExitGames.Client.Photon;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;
using Xunit;
namespace MelsaVan.BetterVisualCues.Tests;
/// <summary>
/// The rules that the jobs rest on, related cases together.
/// </summary>
public class RuleTests : World
{
    [Fact]
    public void TheLastMatchingDefinitionWinsAndAnItemWithNoneChangesNothing()
    {
        // LargeBox gets the mesh of the last definition that matches it.
        Assert.Equal("Test_Lid_Large", MeshOf(Spawn(Box("LargeBox")), "Lid"));
        var crate = Box("Crate");
        var log = new StringWriter();
        var console = Console.Out;
        // Console output is captured to check the failure message, and the finally block restores
        // Console.Out even if ItemCreated throws.
        Console.SetOut(log);
        try
        {
            AnimationHandler.ItemCreated(crate.name, crate);
        }
        finally
        {
            Console.SetOut(console);
        }
        Assert.Contains("Failed to Find Animation for Crate", log.ToString());
        // An item with no definition keeps its mesh.
        Assert.Equal("Lid_Closed", MeshOf(crate, "Lid"));
    }

    /// <summary>
    /// The lid is hidden only for progress from 0.45 to 0.55, both ends included; just outside that
    /// window it stays shown.
    /// </summary>
    [Theory]
    [InlineData(0.44f, true)]
    [InlineData(0.45f, false)]
    [InlineData(0.55f, false)]
    [InlineData(0.56f, true)]
    public void ATimedStepFiresWithinItsWindowBothEndsIncludedAndAStepWithoutTimeOnEveryCall(float progress, bool lidShown)
    {
        var box = Spawn(Box("Box"));
        var body = box.transform.Find("Body")!;
        // The body starts at (5, 5, 5) so that the untimed step's move shows at every progress.
        body.localPosition = new Vector3(5f, 5f, 5f);
        UseAt(box, progress);
        Assert.Equal(lidShown, box.transform.Find("Lid")!.gameObject.activeInHierarchy);
        Assert.NotEqual(new Vector3(5f, 5f, 5f), body.localPosition);
    }

    [Fact]
    public void TheUseEventIsSentOncePerUseAndAgainAfterAFinishOrACancel()
    {
        var box = Spawn(Box("Box"));
        UseAt(box, 0.3f);
        UseAt(box, 0.4f);
        box.FinishCastPrimary();
        UseAt(box, 0.3f);
        box.CancelUsePrimary();
        UseAt(box, 0.3f);
        // Two use steps send one start cue, and each finish or cancel sends a stop cue that lets
        // the next use start again.
        Assert.Equal(new[]
        {
            VisualCueEventType.PLAY_USE_ANIM, VisualCueEventType.CANCEL_USE_ANIM,
            VisualCueEventType.PLAY_USE_ANIM, VisualCueEventType.CANCEL_USE_ANIM,
            VisualCueEventType.PLAY_USE_ANIM,
        }, Sent().Select(e => e.type));
    }

    [Theory]
    [InlineData("pause menu", 0.5f)]
    [InlineData("remote holder", 0.5f)]
    [InlineData("no progress yet", 0.01f)]
    [InlineData("finished cast", 0.5f)]
    public void TheUseAndCancelHooksStayOutBehindTheirGates(string gate, float progress)
    {
        // Each gate is tried alone: pause menu, a remote holder, progress of 0.01, or a finished
        // cast.
        var box = Spawn(Box("Box", gate == "remote holder" ? Remote : null));
        GUIManager.InPauseMenu = gate == "pause menu";
        box.isUsingPrimary = true;
        box.finishedCast = gate == "finished cast";
        UseAt(box, progress);
        Assert.True(box.transform.Find("Lid")!.gameObject.activeInHierarchy);
        box.castProgress = progress;
        box.CancelUsePrimary();
        // Behind every gate the use step leaves the lid shown. Only with the finished cast does
        // the cancel restore Lid_Closed and send a stop cue; otherwise the spawned mesh stays and
        // nothing is sent.
        Assert.Equal(gate == "finished cast" ? "Lid_Closed" : "Test_Lid_Open", MeshOf(box, "Lid"));
        Assert.Equal(gate == "finished cast" ? new[] { VisualCueEventType.CANCEL_USE_ANIM } : Array.Empty<VisualCueEventType>(), Sent().Select(e => e.type));
    }

    [Fact]
    public void TheFirstItemUnderATagRecordsTheOriginalAndTheTagReplacesTheItemName()
    {
        Spawn(Box("Tagged", lid: "Lid_A"));
        var second = Spawn(Box("Tagged", lid: "Lid_B"));
        // The first item under the SharedLid tag records Lid_A for that tag, and nothing is stored
        // under the item name.
        Assert.Equal("Lid_A", MeshRegistry.GetOriginal("SharedLid")!.name);
        Assert.Null(MeshRegistry.GetOriginal("Tagged"));
        UseAt(second, 0.3f);
        second.CancelUsePrimary();
        // The second box was spawned with Lid_B, yet its cancel restores Lid_A, the original
        // recorded for the tag.
        Assert.Equal("Lid_A", MeshOf(second, "Lid"));
    }

    [Fact]
    public void SetMaterialSlotPadsWithEmptySlotsAndClearMaterialsAfterItLeavesNone()
    {
        var box = Spawn(Box("Box"));
        var materials = MaterialsOf(box, "Body");
        // Setting slot 2 on a single-slot array pads slot 1 with null.
        Assert.Equal(new[] { "Wood", null, "Red" }, materials.Select(m => m?.name));
        UseAt(box, 0.3f);
        box.CancelUsePrimary();
        // Clearing after the cancel leaves an empty array, not null slots.
        Assert.Empty(MaterialsOf(box, "Body"));
    }

    [Fact]
    public void SkinnedMeshBonesAndRootFollowTheirNamesAndAMissingPrefabSkipsTheRestOfItsStep()
    {
        var box = Spawn(Box("Box"));
        var skin = box.transform.Find("Skin")!.GetComponent<SkinnedMeshRenderer>()!;
        var hips = box.transform.Find("Armature/Hips")!;
        // Bones are found by name under the item: Hips, then Spine below it, and a name that is
        // not found leaves null.
        Assert.Equal(new[] { hips, hips.Find("Spine"), null }, skin.bones);
        Assert.Same(hips, skin.rootBone);
        var large = Spawn(Box("LargeBox"));
        // For LargeBox a missing prefab stops its step, so the Red slot and the new skin mesh are
        // never applied.
        Assert.Equal(new[] { "Wood" }, MaterialsOf(large, "Body").Select(m => m!.name));
        Assert.Equal("Box_Skin", large.transform.Find("Skin")!.GetComponent<SkinnedMeshRenderer>()!.sharedMesh!.name);
    }

    [Fact]
    public void RandomPositionsAndShakesStayWithinTheirBoundsAndAddOntoTheCurrentPosition()
    {
        var box = Spawn(Box("Box"));
        var ropeCannon = Spawn(Launcher("RopeCannon", ""));
        var body = box.transform.Find("Body")!;
        var cannon = ropeCannon.transform.Find("RopeCannon")!;
        // Twenty rounds because the offsets are random; positions are reset each round so offsets
        // do not pile up.
        for (int i = 0; i < 20; i++)
        {
            body.localPosition = new Vector3(5f, 5f, 5f);
            cannon.localPosition = new Vector3(5f, 5f, 5f);
            ropeCannon.transform.Find("HideOnFire")!.localPosition = new Vector3(0f, 0f, 0f);
            UseAt(box, 0.2f);
            UseAt(ropeCannon, 0.64f);
            foreach (var axis in new[] { body.localPosition.x, body.localPosition.y, body.localPosition.z })
            {
                Assert.InRange(axis, 4.98f, 5.02f);
            }
            var moved = PositionOf(ropeCannon, "HideOnFire");
            foreach (var axis in new[] { moved.x, moved.y, moved.z })
            {
                Assert.InRange(axis, -0.02f, 0.02f);
            }
            // The cannon moves by the same offset as HideOnFire, added to its current (5, 5, 5).
            Assert.Equal(new Vector3(5f + moved.x, 5f + moved.y, 5f + moved.z), cannon.localPosition);
        }
    }

    [Fact]
    public void AntiZookaShowsOneSphereAUseUpToThreeAndCureAllOnlyTwoOrOneUse()
    {
        var antiZooka = Spawn(AntiZooka(0));
        Assert.Empty(SphereHeights(antiZooka));
        antiZooka.SetItemInstanceDataRPC(Uses(3));
        // Spheres are rebuilt on every data change: three uses give three, two give the top two.
        Assert.Equal(new[] { 2.5f, 2.91f, 3.27f }, SphereHeights(antiZooka));
        antiZooka.SetItemInstanceDataRPC(Uses(2));
        Assert.Equal(new[] { 2.91f, 3.27f }, SphereHeights(antiZooka));
        antiZooka.SetItemInstanceDataRPC(new ItemInstanceData());
        Assert.Empty(SphereHeights(antiZooka));
        // Data without ItemUses removes every AmmoSphere but leaves AntiSphere.
        Assert.NotNull(antiZooka.transform.Find("Anti-Zooka/Shell/AntiSphere"));
        var cureAll = Spawn(CureAll(3));
        Assert.Equal("Jug", MeshOf(cureAll, "Jug/Jug (1)"));
        Assert.Equal(new Vector3(0f, 0f, 0f), PositionOf(cureAll, "Jug/Jug (1)"));
        cureAll.SetItemInstanceDataRPC(Uses(1));
        Assert.Equal("CureAll_1_Use", MeshOf(cureAll, "Jug/Jug (1)"));
        cureAll.SetItemInstanceDataRPC(Uses(3));
        // Three uses keep the plain jug. Going back to 3 from 1 leaves the one-use mesh, since
        // only 2 or 1 pick a mesh.
        Assert.Equal("CureAll_1_Use", MeshOf(cureAll, "Jug/Jug (1)"));
    }

    [Theory]
    [InlineData(true, 0f, 1)]
    [InlineData(true, 0.3f, 0)]
    [InlineData(false, 0f, 0)]
    public void DoneSoundsPlayOnlyWhenTheCastIsFinishedAndProgressIsZero(bool finished, float progress, int plays)
    {
        var item = Spawn(Launcher("RopeCannon", ""));
        item.transform.localPosition = new Vector3(1f, 2f, 3f);
        var vfx = item.gameObject.AddComponent<ItemVFX>();
        vfx.item = item;
        vfx.doneSFX = new[] { new SFX_Instance() };
        item.finishedCast = finished;
        item.castProgress = progress;
        vfx.Shake();
        // The done sound plays once, at the item's position, only when the cast is finished and
        // progress is zero.
        Assert.Equal(Enumerable.Repeat(new Vector3(1f, 2f, 3f), plays), vfx.doneSFX[0].PlayedAt);
        // A finished cast also skips the camera shake, while an unfinished one adds exactly one.
        Assert.Equal(finished ? 0 : 1, GamefeelHandler.instance.PerlinShakes.Count);
    }

    [Fact]
    public void AnotherEventCodeASenderNotInTheRoomAndOneWithNoCharacterAreIgnored()
    {
        PhotonNetwork.PlayerList = new[] { LocalPlayer, RemotePlayer, new Player(3, "Spectator") };
        var use = new object[] { (int)VisualCueEventType.PLAY_USE_ANIM, "{\"ThirdPersonUseAnim\":\"A_Scout_Use_Item\"}" };
        // Ignored in turn: code 186, sender 9 who is not in the room, and sender 3 who is in the
        // room but has no character.
        PhotonNetwork.NetworkingClient.OnEvent(new EventData { Code = 186, Sender = 2, CustomData = use });
        PhotonNetwork.NetworkingClient.OnEvent(new EventData { Code = 187, Sender = 9, CustomData = use });
        PhotonNetwork.NetworkingClient.OnEvent(new EventData { Code = 187, Sender = 3, CustomData = use });
        Assert.Null(RemoteAnimation());
    }
}
