using System;
using System.IO;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;
namespace MelsaVan.BetterVisualCues.Tests;
/// <summary>
/// What the game holds around the plug-in: players, characters and items built from parts.
/// </summary>
static class World
{
    public static readonly Player LocalPlayer = new(1, "Local");
    public static readonly Player RemotePlayer = new(2, "Remote");
    public static GameObject Part(Transform parent, string name)
    {
        var part = new GameObject(name);
        part.transform.parent = parent;
        return part;
    }
    public static T Part<T>(Transform parent, string name) where T : Component, new()
    {
        return Part(parent, name).AddComponent<T>();
    }
    public static Mesh Mesh(string name) => new Mesh { name = name };
    public static Material Material(string name) => new Material { name = name };
    public static Character Character(Player owner)
    {
        var gameObject = new GameObject("Character " + owner.NickName);
        gameObject.AddComponent<PhotonView>().Owner = owner;
        Part<Animator>(gameObject.transform, "Scout");
        return gameObject.AddComponent<Character>();
    }
    public static Item Item(string name, Character holder, int? uses = null)
    {
        var gameObject = new GameObject(name);
        gameObject.AddComponent<PhotonView>().Owner = holder.view.Owner;
        var item = gameObject.AddComponent<Item>();
        item.holderCharacter = holder;
        if (uses != null)
        {
            item.data.data[DataEntryKey.ItemUses] = new OptionableIntItemData { Value = uses.Value };
        }
        return item;
    }
    /// <summary>
    /// A box: Lid with a mesh, Body with one material, Skin with a skinned mesh on the Armature's
    /// Hips and Spine.
    /// </summary>
    public static Item Box(string name, Character holder)
    {
        var item = Item(name, holder);
        Part<MeshFilter>(item.transform, "Lid").sharedMesh = Mesh("Lid_Closed");
        Part<MeshRenderer>(item.transform, "Body").sharedMaterials = new Material?[] { Material("Wood") };
        Part<SkinnedMeshRenderer>(item.transform, "Skin").sharedMesh = Mesh("Box_Skin");
        var hips = Part(Part(item.transform, "Armature").transform, "Hips");
        Part(hips.transform, "Spine");
        return item;
    }
    /// <summary>
    /// The prefab that SetSkinnedMesh steps name: a Test_Skin renderer on its own Hips, Spine and
    /// Tail, rooted at Hips.
    /// </summary>
    public static AssetBundle SkinBundle()
    {
        var prefab = new GameObject("Test_Skin");
        var hips = Part(prefab.transform, "Hips").transform;
        var renderer = Part<SkinnedMeshRenderer>(prefab.transform, "Renderer");
        renderer.sharedMesh = Mesh("Test_Skin_Mesh");
        renderer.bones = new Transform?[] { hips, Part(hips, "Spine").transform, Part(hips, "Tail").transform };
        renderer.rootBone = hips;
        var bundle = new AssetBundle();
        bundle.Add(prefab);
        return bundle;
    }
}
