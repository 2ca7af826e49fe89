/*
 * Plain data classes that describe how an item's visuals change. An Animation names the item, maps
 * string keys to strings in Objects, and holds optional lists of AnimationStep for the
 * material-loading, creation, use, cancel and secondary-use phases. Each AnimationStep carries an
 * optional time and any number of optional action records. Every action record names its target
 * through an Object string. Members marked required must be set whenever an instance is built in
 * code.
 */
using System.Collections.Generic;
using UnityEngine;
namespace MelsaVan.BetterVisualCues;
public class Animation
{
    public required string ItemName { get; set; }
    public required Dictionary<string, string> Objects { get; set; }
    public required string ThirdPersonUseAnim { get; set; }
    /// <summary>
    /// Null when unset. None of these classes supplies a default.
    /// </summary>
    public float? PrimaryUseTime { get; set; }
    public float? SecondaryUseTime { get; set; }
    public string? OriginalMesh { get; set; }
    public string? CodeOverride { get; set; }
    public List<AnimationStep>? LoadMaterials { get; set; }
    public List<AnimationStep>? Created { get; set; }
    public List<AnimationStep>? UseAnimation { get; set; }
    public List<AnimationStep>? CancelUseAnimation { get; set; }
    public List<AnimationStep>? SecondaryUseAnimation { get; set; }
    public List<AnimationStep>? CancelSecondaryUseAnimation { get; set; }
}
public class AnimationAction_ClearMaterials
{
    public required string Object { get; set; }
}
public class AnimationAction_SetMaterialSlot
{
    public required string Object { get; set; }
    public required int Slot { get; set; }
    public required string Material { get; set; }
}
public class AnimationAction_SetMesh
{
    public required string Object { get; set; }
    public required string Mesh { get; set; }
    public string? RootBone { get; set; }
}
public class AnimationAction_SetObjectActive
{
    public required string Object { get; set; }
    public required bool Enabled { get; set; }
}
public class AnimationAction_SetObjectPosition
{
    /// <summary>
    /// Declared as public fields rather than properties, as in AnimationAction_SetRandomPosition.
    /// Code that only reflects over properties will not find these members.
    /// </summary>
    public required string Object;
    public required float X;
    public required float Y;
    public required float Z;
}
public class AnimationAction_SetObjectRotation
{
    public required string Object { get; set; }
    public required float X { get; set; }
    public required float Y { get; set; }
    public required float Z { get; set; }
}
public class AnimationAction_SetOriginalMesh
{
    public required string Object { get; set; }
    public string? Tag { get; set; }
}
public class AnimationAction_SetRandomPosition
{
    public required string Object;
    public required float MaxOffset;
}
public class AnimationObject
{
    public required string Name { get; set; }
    public required string Path { get; set; }
}
public class AnimationStep
{
    /// <summary>
    /// Null when unset. None of these classes orders a step list by this value or checks it.
    /// </summary>
    public float? Time { get; set; }
    public MaterialObj? LoadMaterial { get; set; }
    public AnimationAction_SetMesh? SetMesh { get; set; }
    /// <summary>
    /// Reuses the SetMesh record shape, so a skinned change names its object, its mesh and an
    /// optional RootBone the same way. SetOriginalSkinnedMesh and SetOriginalMesh also share one
    /// type.
    /// </summary>
    public AnimationAction_SetMesh? SetSkinnedMesh { get; set; }
    public AnimationAction_SetOriginalMesh? SetOriginalSkinnedMesh { get; set; }
    public AnimationAction_SetOriginalMesh? SetOriginalMesh { get; set; }
    public AnimationAction_SetObjectActive? SetObjectActive { get; set; }
    public AnimationAction_SetObjectRotation? SetObjectRotation { get; set; }
    public AnimationAction_SetObjectPosition? SetObjectPosition { get; set; }
    public AnimationAction_SetRandomPosition? SetRandomPosition { get; set; }
    public AnimationAction_SetMaterialSlot? SetMaterialSlot { get; set; }
    public AnimationAction_ClearMaterials? ClearMaterials { get; set; }
}
public class MaterialObj
{
    public required string Item { get; set; }
    public required string Material { get; set; }
}
