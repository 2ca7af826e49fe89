using System;
using System.Collections.Generic;
using System.Linq;
using BetterVisualCues;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;
namespace MelsaVan.BetterVisualCues.Tests;
/// <summary>
/// What BepInEx and the game do around the plug-in for each test: the room with a local and a remote
/// player and their characters, a loaded PaintCan item whose Red material definitions may take, the
/// skinned prefab in a bundle, and the plug-in's component added as the loader adds it. Dispose
/// unloads the plug-in.
/// </summary>
public abstract class World : IDisposable
{
    protected static readonly Player LocalPlayer = new(1, "Local");
    protected static readonly Player RemotePlayer = new(2, "Remote");
    protected readonly Character Local;
    protected readonly Character Remote;
    protected readonly Material PaintCanRed;
    private readonly GameObject paintCan;
    private GameObject? loader;
    protected World()
    {
        PhotonNetwork.PlayerList = new[] { LocalPlayer, RemotePlayer };
        PhotonNetwork.LocalPlayer = LocalPlayer;
        PhotonNetwork.RaisedEvents.Clear();
        GamefeelHandler.instance.PerlinShakes.Clear();
        GUIManager.InPauseMenu = false;
        Time.deltaTime = 1f / 60f;
        Local = NewCharacter(LocalPlayer);
        Remote = NewCharacter(RemotePlayer);
        paintCan = NewItem("PaintCan", Local).gameObject;
        PaintCanRed = new Material { name = "Red" };
        Part<MeshRenderer>(paintCan.transform, "Can").sharedMaterials = new Material?[] { PaintCanRed, new Material { name = "Blue" } };
        MeshRegistry.bundle["prefabs"] = SkinBundle();
        LoadPlugin();
    }
    protected void LoadPlugin()
    {
        loader = new GameObject("BepInEx_Manager");
        loader.AddComponent<Plugin>();
    }
    protected void UnloadPlugin()
    {
        UnityEngine.Object.Destroy(loader!);
        UnityEngine.Object.EndFrame();
    }
    public void Dispose()
    {
        UnloadPlugin();
        foreach (var gameObject in new[] { Local.gameObject, Remote.gameObject, paintCan })
        {
            UnityEngine.Object.Destroy(gameObject);
        }
        UnityEngine.Object.EndFrame();
    }

    protected static GameObject Part(Transform parent, string name)
    {
        var part = new GameObject(name);
        part.transform.parent = parent;
        return part;
    }
    protected static T Part<T>(Transform parent, string name) where T : Component, new()
    {
        return Part(parent, name).AddComponent<T>();
    }
    private static Character NewCharacter(Player owner)
    {
        var gameObject = new GameObject("Character " + owner.NickName);
        gameObject.AddComponent<PhotonView>().Owner = owner;
        Part<Animator>(gameObject.transform, "Scout");
        return gameObject.AddComponent<Character>();
    }
    protected static ItemInstanceData Uses(int value)
    {
        var data = new ItemInstanceData();
        data.data[DataEntryKey.ItemUses] = new OptionableIntItemData { Value = value };
        return data;
    }
    protected static Item NewItem(string name, Character holder, int? uses = null)
    {
        var gameObject = new GameObject(name);
        gameObject.AddComponent<PhotonView>().Owner = holder.view.Owner;
        var item = gameObject.AddComponent<Item>();
        item.holderCharacter = holder;
        if (uses != null)
        {
            item.data = Uses(uses.Value);
        }
        return item;
    }
    /// <summary>
    /// A box: Lid with a mesh, Body with one material, Skin with a skinned mesh, and an Armature
    /// with Hips and Spine.
    /// </summary>
    protected Item Box(string name, Character? holder = null, string lid = "Lid_Closed")
    {
        var item = NewItem(name, holder ?? Local);
        Part<MeshFilter>(item.transform, "Lid").sharedMesh = new Mesh { name = lid };
        Part<MeshRenderer>(item.transform, "Body").sharedMaterials = new Material?[] { new Material { name = "Wood" } };
        Part<SkinnedMeshRenderer>(item.transform, "Skin").sharedMesh = new Mesh { name = "Box_Skin" };
        Part(Part(Part(item.transform, "Armature").transform, "Hips").transform, "Spine");
        return item;
    }
    protected Item AntiZooka(int uses)
    {
        var item = NewItem("AntiZooka", Local, uses);
        var shell = Part(Part<MeshFilter>(item.transform, "Anti-Zooka").transform, "Shell");
        Part<MeshFilter>(shell.transform, "AntiSphere");
        return item;
    }
    protected Item CureAll(int uses)
    {
        var item = NewItem("Cure-All", Local, uses);
        Part<MeshFilter>(Part(item.transform, "Jug").transform, "Jug (1)").sharedMesh = new Mesh { name = "Jug" };
        return item;
    }
    /// <summary>
    /// The rope cannon's parts are RopeCannon and HideOnFire, the chain launcher's the same with " (1)".
    /// </summary>
    protected Item Launcher(string name, string suffix)
    {
        var item = NewItem(name, Local);
        Part(item.transform, "RopeCannon" + suffix).transform.localPosition = new Vector3(0f, 0.179f, 0.461f);
        Part(item.transform, "HideOnFire" + suffix);
        return item;
    }
    /// <summary>
    /// The prefab that SetSkinnedMesh steps name: a Test_Skin renderer on its own Hips, Spine and
    /// Tail, rooted at Hips.
    /// </summary>
    private static AssetBundle SkinBundle()
    {
        var prefab = new GameObject("Test_Skin");
        var hips = Part(prefab.transform, "Hips").transform;
        var renderer = Part<SkinnedMeshRenderer>(prefab.transform, "Renderer");
        renderer.sharedMesh = new Mesh { name = "Test_Skin_Mesh" };
        renderer.bones = new Transform?[] { hips, Part(hips, "Spine").transform, Part(hips, "Tail").transform };
        renderer.rootBone = hips;
        var bundle = new AssetBundle();
        bundle.Add(prefab);
        return bundle;
    }

    protected static Item Spawn(Item item)
    {
        item.Start();
        return item;
    }
    /// <summary>
    /// One frame of primary use that the patches see at this progress.
    /// </summary>
    protected static void UseAt(Item item, float progress)
    {
        if (!item.isUsingPrimary)
        {
            item.isUsingPrimary = true;
            item.finishedCast = false;
        }
        item.castProgress = progress;
        item.ContinueUsePrimary();
    }
    protected static void SecondaryUseAt(Item item, float progress)
    {
        item.isUsingSecondary = true;
        item.castProgress = progress;
        item.ContinueUseSecondary();
    }
    protected static string? MeshOf(Item item, string path) => item.transform.Find(path)!.GetComponent<MeshFilter>()!.sharedMesh?.name;
    protected static Material?[] MaterialsOf(Item item, string path) => item.transform.Find(path)!.GetComponent<MeshRenderer>()!.sharedMaterials;
    protected static Vector3 PositionOf(Item item, string path) => item.transform.Find(path)!.localPosition;
    /// <summary>
    /// The y of each AmmoSphere under the shell, once the frame has ended.
    /// </summary>
    protected static float[] SphereHeights(Item item)
    {
        UnityEngine.Object.EndFrame();
        var shell = item.transform.Find("Anti-Zooka/Shell")!;
        return Enumerable.Range(0, shell.childCount).Select(shell.GetChild).Where(c => c.name == "AmmoSphere").Select(c => c.localPosition.y).ToArray();
    }
    /// <summary>
    /// The visual-cue events sent so far, as type and payload.
    /// </summary>
    protected static List<(VisualCueEventType type, string payload)> Sent()
    {
        return PhotonNetwork.RaisedEvents.Select(e => (object[])e.Content!).Select(c => ((VisualCueEventType)(int)c[0], (string)c[1])).ToList();
    }
    protected string? RemoteAnimation() => Remote.gameObject.GetComponentInChildren<Animator>()!.currentState;
}
