using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
namespace MelsaVan.BetterVisualCues.Tests;
public class RegistryTests
{
    [Fact]
    public void DefinitionsAreReadFromTheAnimationsFolderInFileNameOrder()
    {
        var loaded = jsonLoader.LoadAllAnimationFiles();
        var names = loaded.Select(a => a.ItemName).ToList();
        Assert.True(names.IndexOf("Box") < names.IndexOf("LargeBox"));
        var box = loaded.Single(a => a.ItemName == "Box");
        Assert.Equal("Lid", box.Objects["lid"]);
        Assert.Equal(2, box.Created![1].SetMaterialSlot!.Slot);
        Assert.Equal(0.5f, box.UseAnimation![0].Time);
    }

    [Fact]
    public void CreatedStepsFindTheMeshInABundleAndTheMaterialOnTheLoadedItem()
    {
        var holder = World.Character(World.LocalPlayer);
        var paintCan = World.Item("PaintCan", holder);
        World.Part<MeshRenderer>(paintCan.transform, "Can").sharedMaterials = new Material?[] { World.Material("Red") };
        MeshRegistry.bundle["testbundle"] = AssetBundle.LoadFromFile(Path.Combine(System.AppContext.BaseDirectory, "AssetBundles", "testbundle"))!;
        AnimationHandler.Unload();
        AnimationHandler.Init();
        var box = World.Box("Box", holder);
        AnimationHandler.ItemCreated(box.name, box);
        Assert.Equal("Test_Lid_Open", box.transform.Find("Lid")!.GetComponent<MeshFilter>()!.sharedMesh!.name);
        Assert.Equal("Red", box.transform.Find("Body")!.GetComponent<MeshRenderer>()!.sharedMaterials[2]!.name);
    }
}
