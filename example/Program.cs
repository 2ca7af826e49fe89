// Plays the loader's and the game's part around the plug-in: BepInEx creates the plug-in, the game
// spawns items held by the local player, uses them over frames, and receives item data and visual
// cues from the other player. After each step it prints what a player would see.
using System;
using System.Linq;
using BetterVisualCues;
using ExitGames.Client.Photon;
using MelsaVan.BetterVisualCues;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;

// Acts out one session with a local and a remote player, then drives the plug-in through loading,
// spawning, primary and secondary use, incoming item data, incoming cues and unloading, printing
// state after each stage. Local helpers build characters, items and named child parts. The Show
// helpers read back meshes, positions, events and RPCs. ShowEvents clears those logs, so each
// stage prints only its own traffic. PlayerList and LocalPlayer are set before anything is built,
// and the plug-in is added before any item calls Start.
var local = new Player(1, "Local");
var remote = new Player(2, "Remote");
// The room list decides whose cues are played: RuleTests shows that an event from a sender not in
// PlayerList is ignored.
PhotonNetwork.PlayerList = new[] { local, remote };
PhotonNetwork.LocalPlayer = local;
// Each character gets a PhotonView owned by its player and an Animator on a Scout child, and
// remote cues are checked on that Animator.
var localCharacter = NewCharacter(local);
var remoteCharacter = NewCharacter(remote);

Step("BepInEx loads the plug-in");
var loader = new GameObject("BepInEx_Manager");
// Adding Plugin stands in for BepInEx creating it, and destroying this GameObject near the end
// unloads it. It has to come before Start, since an item spawned after the unload keeps its own
// mesh.
loader.AddComponent<Plugin>();

Step("Items spawned (Start), held by the local player");
var antiZooka = NewItem("AntiZooka", 3);
// Builds Anti-Zooka/Shell with an AntiSphere child. ShowAntiZooka later counts the AmmoSphere
// children under Shell, one per remaining use.
var shell = Part(Part(antiZooka.transform, "Anti-Zooka").AddComponent<MeshFilter>().transform, "Shell");
Part(shell.transform, "AntiSphere").AddComponent<MeshFilter>().sharedMesh = new Mesh { name = "Sphere" };
var cureAll = NewItem("Cure-All", 2);
Part(Part(cureAll.transform, "Jug").transform, "Jug (1)").AddComponent<MeshFilter>().sharedMesh = new Mesh { name = "Jug" };
var ropeCannon = NewItem("RopeCannon", null);
// (0, 0.179, 0.461) is the rest position that a cancel puts the cannon back to; the chain launcher
// repeats it on its " (1)" parts.
Part(ropeCannon.transform, "RopeCannon").transform.localPosition = new Vector3(0f, 0.179f, 0.461f);
Part(ropeCannon.transform, "HideOnFire");
var chainLauncher = NewItem("ChainLauncher", null);
Part(chainLauncher.transform, "RopeCannon (1)").transform.localPosition = new Vector3(0f, 0.179f, 0.461f);
Part(chainLauncher.transform, "HideOnFire (1)");
// Calling Start by hand plays the game's spawn, where the plug-in's created steps and overrides
// run.
foreach (var item in new[] { antiZooka, cureAll, ropeCannon, chainLauncher })
{
    item.Start();
}
EndFrame();
ShowAntiZooka();
ShowJug();

Step("Anti-Zooka: primary use over frames until FinishCastPrimary, with the item shake");
// The ItemVFX is wired to this item by hand, with a single done sound so that its plays can be
// counted.
var vfx = antiZooka.gameObject.AddComponent<ItemVFX>();
vfx.item = antiZooka;
vfx.shakeAmount = 0.5f;
vfx.doneSFX = new[] { new SFX_Instance() };
var frames = 0;
// One pass is one frame (a use step, a shake, the frame end), until the item finishes its cast.
while (!antiZooka.finishedCast)
{
    antiZooka.ContinueUsePrimary();
    vfx.Shake();
    EndFrame();
    frames++;
}
var shakes = GamefeelHandler.instance.PerlinShakes;
Console.WriteLine($"{frames} frames; camera shakes while casting: {shakes.Count}, from {shakes.First().amount:F4} up to {shakes.Max(s => s.amount):F4}");
// One more shake after the finish: the done sound also plays when finishedCast is set and progress
// is back at zero.
vfx.Shake();
Console.WriteLine($"Done sound played {vfx.doneSFX[0].PlayedAt.Count} times: on the frame the cast finished and on the shake after it");
ShowAntiZooka();
ShowEvents();

Step("Rope cannon: charged half way, then cancelled (CancelUsePrimary)");
ChargeHalfWayAndCancel(ropeCannon, "RopeCannon", "HideOnFire");

Step("Chain launcher: charged half way, then cancelled (CancelUsePrimary)");
ChargeHalfWayAndCancel(chainLauncher, "RopeCannon (1)", "HideOnFire (1)");

Step("Cure-All: secondary use over frames until FinishCastSecondary");
while (!cureAll.finishedCast)
{
    cureAll.ContinueUseSecondary();
    EndFrame();
}
// This prints 2: the local data keeps its count, and the value one fewer goes out only in the RPC
// that ShowEvents prints.
Console.WriteLine($"Cure-All keeps {cureAll.GetData<OptionableIntItemData>(DataEntryKey.ItemUses).Value} uses");
ShowJug();
ShowEvents();

Step("Item data from the other client (SetItemInstanceDataRPC): Anti-Zooka down to 1 use, Cure-All to 1");
// Calling the RPC method directly stands for data arriving from the other client, and spheres and
// jug are rebuilt from it.
antiZooka.SetItemInstanceDataRPC(Uses(1));
cureAll.SetItemInstanceDataRPC(Uses(1));
EndFrame();
ShowAntiZooka();
ShowJug();

Step("A visual cue from the remote player: use started, then stopped");
Receive(remote, VisualCueEventType.PLAY_USE_ANIM, "{\"ThirdPersonUseAnim\":\"A_Scout_Use_Item\"}");
Console.WriteLine($"Remote character plays {remoteCharacter.gameObject.GetComponentInChildren<Animator>()!.currentState}");
Receive(remote, VisualCueEventType.CANCEL_USE_ANIM, "{}");
Console.WriteLine($"Remote character plays {remoteCharacter.gameObject.GetComponentInChildren<Animator>()!.currentState}");

Step("The plug-in unloaded");
UnityEngine.Object.Destroy(loader);
EndFrame();
// Spawned leaves the MeshFilter empty, so "unchanged" means no override was applied after the
// unload.
Console.WriteLine($"A new Anti-Zooka, spawned after: Anti-Zooka mesh {Spawned().transform.Find("Anti-Zooka")!.GetComponent<MeshFilter>()!.sharedMesh?.name ?? "unchanged"}");

static void Step(string title)
{
    Console.WriteLine();
    Console.WriteLine($"== {title}");
}

static void EndFrame()
{
    UnityEngine.Object.EndFrame();
}

static GameObject Part(Transform parent, string name)
{
    var part = new GameObject(name);
    part.transform.parent = parent;
    return part;
}

static Character NewCharacter(Player owner)
{
    var gameObject = new GameObject("Character " + owner.NickName);
    gameObject.AddComponent<PhotonView>().Owner = owner;
    Part(gameObject.transform, "Scout").AddComponent<Animator>();
    return gameObject.AddComponent<Character>();
}

// Not static because it reads local and localCharacter. Every item is owned by and held by the
// local player, which the use hooks require. A null uses leaves data as it is, so the launchers
// carry no ItemUses.
Item NewItem(string name, int? uses)
{
    var gameObject = new GameObject(name);
    gameObject.AddComponent<PhotonView>().Owner = local;
    var item = gameObject.AddComponent<Item>();
    item.holderCharacter = localCharacter;
    item.usingTimePrimary = 0.5f;
    if (uses != null)
    {
        item.data = Uses(uses.Value);
    }
    return item;
}

Item Spawned()
{
    var item = NewItem("AntiZooka", 3);
    Part(item.transform, "Anti-Zooka").AddComponent<MeshFilter>();
    item.Start();
    return item;
}

static ItemInstanceData Uses(int value)
{
    var data = new ItemInstanceData();
    data.data[DataEntryKey.ItemUses] = new OptionableIntItemData { Value = value };
    return data;
}

// Steps the primary use one frame at a time until castProgress reaches 0.5, shows the parts,
// cancels, and shows them again.
void ChargeHalfWayAndCancel(Item item, string cannon, string hide)
{
    while (item.castProgress < 0.5f)
    {
        item.ContinueUsePrimary();
        EndFrame();
    }
    ShowParts(item, "while charging", cannon, hide);
    item.CancelUsePrimary();
    ShowParts(item, "after the cancel", cannon, hide);
    ShowEvents();
}

void ShowAntiZooka()
{
    // Only direct children of Shell named AmmoSphere count, so AntiSphere is left out; heights are
    // printed to two decimals.
    var spheres = Enumerable.Range(0, shell.transform.childCount).Select(shell.transform.GetChild).Where(c => c.name == "AmmoSphere").ToList();
    Console.WriteLine($"Anti-Zooka ({antiZooka.GetData<OptionableIntItemData>(DataEntryKey.ItemUses).Value} uses): mesh {antiZooka.transform.Find("Anti-Zooka")!.GetComponent<MeshFilter>()!.sharedMesh?.name}, "
        + $"{spheres.Count} AmmoSphere children at y {string.Join(", ", spheres.Select(s => s.localPosition.y.ToString("F2")))}");
}

void ShowJug()
{
    var jug = cureAll.transform.Find("Jug/Jug (1)")!;
    Console.WriteLine($"Cure-All: Jug (1) mesh {jug.GetComponent<MeshFilter>()!.sharedMesh?.name} at {jug.localPosition}");
}

static void ShowParts(Item item, string when, string cannon, string hide)
{
    Console.WriteLine($"{item.name} {when} (progress {item.castProgress:F2}): {cannon} at {item.transform.Find(cannon)!.localPosition}, {hide} at {item.transform.Find(hide)!.localPosition}");
}

// Expects each event's content to be an int cue type and a payload. It also expects each RPC's
// first parameter to be ItemInstanceData with an ItemUses entry, or the casts throw. Both logs are
// cleared afterwards.
void ShowEvents()
{
    foreach (var sent in PhotonNetwork.RaisedEvents)
    {
        var content = (object[])sent.Content!;
        Console.WriteLine($"Event sent: code {sent.Code}, {(VisualCueEventType)(int)content[0]}, {content[1]}, to {sent.Options.Receivers}");
    }
    PhotonNetwork.RaisedEvents.Clear();
    foreach (var item in new[] { antiZooka, cureAll, ropeCannon, chainLauncher })
    {
        foreach (var rpc in item.view.SentRpcs)
        {
            var uses = ((ItemInstanceData)rpc.Parameters[0]).data[DataEntryKey.ItemUses];
            Console.WriteLine($"RPC sent: {item.name} {rpc.Method} to {rpc.Target}, ItemUses {((OptionableIntItemData)uses).Value}");
        }
        item.view.SentRpcs.Clear();
    }
}

static void Receive(Player sender, VisualCueEventType eventType, string payload)
{
    Console.WriteLine($"Event received from {sender.NickName}: {eventType}, {payload}");
    // Builds the event as the network would deliver it: code 187, content of the int cue type and
    // the JSON payload, and the sender's actor number.
    PhotonNetwork.NetworkingClient.OnEvent(new EventData { Code = 187, CustomData = new object[] { (int)eventType, payload }, Sender = sender.ActorNumber });
}
