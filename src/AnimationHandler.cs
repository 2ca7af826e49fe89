/*
 * Loads item animation definitions once and, on item events (creation, primary and secondary use
 * with a progress value, finishing, cancelling, data updates), picks the definition whose ItemName
 * occurs inside the event's item name. It then applies that definition's step lists to named child
 * objects of the item: swapping meshes and skinned meshes, toggling objects, setting local
 * rotation and position, and editing material slots. Meshes recorded in MeshRegistry at creation
 * are what cancel steps put back later. One static playingAnimation flag is shared by primary and
 * secondary use. The first use call while it is false sends a PLAY event over SteamComms when the
 * holder is local, and finish or cancel calls send the matching CANCEL event and clear the flag.
 * Code overrides registered by name receive the same events, and Init must run first, since with
 * no definitions every lookup only logs an error.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Photon.Realtime;
using UnityEngine;

/// <summary>
/// All state here is static, so every item shares the same definitions, override handlers and
/// playing flag.
/// </summary>
public static class AnimationHandler
{
    /// <summary>
    /// Definitions in load order. Every event scans this list from front to back without stopping
    /// and keeps the last match, so when two ItemName values both occur in an item name, the one
    /// loaded later wins.
    /// </summary>
    private static readonly List<Animation> animations = new List<Animation>();
    /// <summary>
    /// Holds the same ItemName values as animations, in the same order, and is read only by
    /// IsItemSupported. Duplicates are kept as they come.
    /// </summary>
    private static readonly List<string> supportedItemNames = new List<string>();

    /// <summary>
    /// Handlers keyed by the name an animation gives in its CodeOverride field. An event reaches a
    /// handler only if that name is registered when the event fires.
    /// </summary>
    private static readonly Dictionary<string, BaseCodeOverride> codeOverrides = new Dictionary<string, BaseCodeOverride>();

    /// <summary>
    /// Appends every loaded definition to both lists without clearing them first. Calling Init
    /// twice without Unload in between therefore leaves each definition listed twice.
    /// </summary>
    public static void Init()
    {
        var loadedAnimations = jsonLoader.LoadAllAnimationFiles();
        foreach (var anim in loadedAnimations)
        {
            animations.Add(anim);
            supportedItemNames.Add(anim.ItemName);
            // LoadMaterials is optional per definition. Each of its steps that has a LoadMaterial
            // entry asks MaterialRegistry to take a material from the named item, and
            // SetMaterialSlot steps later fetch it by name through MaterialRegistry.GetMaterial.
            if (anim.LoadMaterials != null)
            {
                foreach (var step in anim.LoadMaterials)
                {
                    if (step.LoadMaterial != null)
                    {
                        MaterialRegistry.loadMaterialFromItem(step.LoadMaterial.Item, step.LoadMaterial.Material);
                    }
                }
            }
        }

        // Starts with no use animation in progress, so the next use call sends a PLAY event.
        playingAnimation = false;
    }

    /// <summary>
    /// The indexer adds or replaces, so registering a name twice keeps only the second handler.
    /// Handlers are looked up at event time, so registering before or after Init both work.
    /// </summary>
    public static void registerCodeOverride(string name, BaseCodeOverride Override)
    {
        codeOverrides[name] = Override;
    }

    /// <summary>
    /// Substring test rather than equality. With a key "Lantern", the names "Lantern" and
    /// "Lantern(Clone)" both return true. With no definitions loaded it returns false, and a null
    /// name throws NullReferenceException from Contains.
    /// </summary>
    public static bool IsItemSupported(string name)
    {
        foreach (var key in supportedItemNames)
        {
            if (name.Contains(key))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Runs the Created steps once for a new item and then calls the override's Created hook.
    /// Besides changing meshes and materials, it records original meshes that CancelAnimation and
    /// CancelSecondaryAnimation later restore.
    /// </summary>
    public static void ItemCreated(string ItemName, Item item)
    {
        // The same selection loop opens every event method: no break, so the last matching
        // definition in load order is used.
        Animation selectedAnimation = null;
        foreach (var anim in animations)
        {
            if (ItemName.Contains(anim.ItemName))
            {
                selectedAnimation = anim;
            }
        }

        // An unknown item only logs an error and returns, so no steps or override hook run for it.
        if (selectedAnimation == null)
        {
            BetterVisualCues.Plugin.Log.LogError($"Failed to Find Animation for {ItemName}");
            return;
        }

        // Within one step the actions run in a fixed order: original mesh, original skinned mesh,
        // mesh, skinned mesh, then material slot. A step that records the original and sets a new
        // mesh therefore captures the mesh from before the swap.
        if (selectedAnimation.Created != null)
        {
            foreach (var step in selectedAnimation.Created)
            {
                if (step.SetOriginalMesh != null)
                {
                    // The key defaults to the definition's ItemName, so each item kind keeps its
                    // own original. A Tag lets several steps or definitions share one key.
                    string tag = selectedAnimation.ItemName;
                    if (step.SetOriginalMesh.Tag != null)
                    {
                        tag = step.SetOriginalMesh.Tag;
                    }
                    
                    // Only the first item created under a tag records its mesh. Later items with
                    // the same tag leave the stored mesh unchanged, even if their own mesh was
                    // already swapped.
                    if (MeshRegistry.GetOriginal(tag) == null)
                    {
                        // Objects maps the step's Object entry to the name passed to
                        // Transform.Find. If no child has that name, Find returns null and the
                        // GetComponent call throws, which ends the whole method.
                        MeshRegistry.SetOriginal(tag, item.transform.Find(selectedAnimation.Objects[step.SetOriginalMesh.Object]).GetComponent<MeshFilter>().sharedMesh);
                    }
                }

                if (step.SetOriginalSkinnedMesh != null)
                {
                    string tag = selectedAnimation.ItemName;
                    if (step.SetOriginalSkinnedMesh.Tag != null)
                    {
                        tag = step.SetOriginalSkinnedMesh.Tag;
                    }

                    if (MeshRegistry.GetOriginal(tag) == null)
                    {
                        // Stores the mesh from the child's SkinnedMeshRenderer under the same
                        // registry as plain meshes. The cancel methods read it back with the same
                        // GetOriginal call.
                        MeshRegistry.SetOriginal(tag, item.transform.Find(selectedAnimation.Objects[step.SetOriginalSkinnedMesh.Object]).GetComponent<SkinnedMeshRenderer>().sharedMesh);
                    }
                }

                if (step.SetMesh != null)
                {
                    // Takes the replacement mesh from MeshRegistry.Get by name and assigns it to
                    // the child's MeshFilter.
                    item.transform.Find(selectedAnimation.Objects[step.SetMesh.Object]).GetComponent<MeshFilter>().sharedMesh =  MeshRegistry.Get(step.SetMesh.Mesh);
                }

                if (step.SetSkinnedMesh != null)
                {
                    // Searches every GameObject in every loaded bundle on each step that uses
                    // this. When several share the wanted name, the last one found is kept.
                    GameObject sourceSkinnedMeshPrefab = null;
                    foreach (var (key, value) in MeshRegistry.bundle)
                    {
                        foreach (var gameObject in value.LoadAllAssets<GameObject>())
                        {
                            if (gameObject.name == step.SetSkinnedMesh.Mesh)
                            {
                                sourceSkinnedMeshPrefab = gameObject;
                            }
                        }
                    }

                    // With no matching prefab, continue skips the rest of this step. The
                    // SetMaterialSlot action below it then does not run, although the following
                    // steps still do.
                    if (sourceSkinnedMeshPrefab == null)
                    {
                        continue;
                    }

                    // The skeleton comes from the item itself, not from the prefab. Only the
                    // prefab's mesh, bone names and root bone name are used.
                    Transform sourceRootBone = item.transform.Find(selectedAnimation.Objects[step.SetSkinnedMesh.RootBone]);

                    // GetComponentInChildren also accepts a renderer on the prefab root itself,
                    // and returns the first one found.
                    SkinnedMeshRenderer sourceSkinnedMeshRenderer = sourceSkinnedMeshPrefab.GetComponentInChildren<SkinnedMeshRenderer>();
                    SkinnedMeshRenderer targetSkinnedMeshRenderer = item.transform.Find(selectedAnimation.Objects[step.SetSkinnedMesh.Object]).GetComponent<SkinnedMeshRenderer>();

                    // Build a dictionary of bone transforms (by name) from the sourceRootBone
                    Dictionary<string, Transform> boneDict = new Dictionary<string, Transform>();
                    // The true argument includes inactive children, and the root bone itself is
                    // part of the result. If two bones share a name, the one enumerated later
                    // overwrites the earlier entry.
                    foreach (Transform bone in sourceRootBone.GetComponentsInChildren<Transform>(true))
                    {
                        boneDict[bone.name] = bone;
                    }

                    // Create a new bones array for the target renderer.
                    Transform[] newBones = new Transform[sourceSkinnedMeshRenderer.bones.Length];
                    // Keeps the prefab's bone order, because the mesh's bone weights index into
                    // this array. A missing name leaves a null entry at that index and logs a
                    // warning instead of failing.
                    for (int i = 0; i < sourceSkinnedMeshRenderer.bones.Length; i++)
                    {
                        string boneName = sourceSkinnedMeshRenderer.bones[i].name;
                        if (boneDict.TryGetValue(boneName, out Transform mappedBone))
                        {
                            newBones[i] = mappedBone;
                        }
                        else
                        {
                            Debug.LogWarning($"Bone '{boneName}' not found on target skeleton.");
                        }
                    }

                    // The mesh and its remapped bones are assigned together. The new mesh's
                    // weights would otherwise be read against the target's old bone order.
                    targetSkinnedMeshRenderer.sharedMesh = sourceSkinnedMeshRenderer.sharedMesh;
                    targetSkinnedMeshRenderer.bones = newBones;

                    // Optionally, update the root bone reference if needed:
                    if (sourceSkinnedMeshRenderer.rootBone != null &&
                        boneDict.TryGetValue(sourceSkinnedMeshRenderer.rootBone.name, out Transform newRootBone))
                    {
                        // If the prefab has no root bone, or its name is not in the item's
                        // hierarchy, the target keeps whatever rootBone it had before.
                        targetSkinnedMeshRenderer.rootBone = newRootBone;
                    }
                }

                // Copies the current shared materials, pads the list with nulls up to the wanted
                // index, sets that index, and writes the array back. For example, with two
                // materials and Slot 3 the list grows to four, index 2 stays null, and index 3
                // gets the named material.
                if (step.SetMaterialSlot != null)
                {
                    var mats = new List<Material>();
                    foreach (var mat in item.transform.Find(selectedAnimation.Objects[step.SetMaterialSlot.Object])
                        .GetComponent<MeshRenderer>().sharedMaterials)
                    {
                        mats.Add(mat);
                    }

                    // The loop stops once Count - 1 equals Slot, so a Slot already inside the
                    // array is replaced without any padding.
                    while (mats.Count - 1 < step.SetMaterialSlot.Slot)
                    {
                        mats.Add(null);
                    }

                    mats[step.SetMaterialSlot.Slot] = MaterialRegistry.GetMaterial(step.SetMaterialSlot.Material);
                    
                    item.transform.Find(selectedAnimation.Objects[step.SetMaterialSlot.Object])
                        .GetComponent<MeshRenderer>().sharedMaterials = mats.ToArray();
                }
            }
        }

        // The override hook runs after all Created steps, so it sees the item with meshes and
        // materials already changed.
        if (selectedAnimation.CodeOverride != null && codeOverrides.ContainsKey(selectedAnimation.CodeOverride))
        {
            codeOverrides[selectedAnimation.CodeOverride].Created(ItemName, item);
        }
    }

    /// <summary>
    /// Ends a primary use: the override hook runs first, then the local holder broadcasts
    /// CANCEL_USE_ANIM, then the shared flag is cleared. This path has no step list of its own, so
    /// meshes changed during use stay as they are.
    /// </summary>
    public static void FinishedUse(string ItemName, Item item)
    {
        Animation selectedAnimation = null;
        foreach (var anim in animations)
        {
            if (ItemName.Contains(anim.ItemName))
            {
                selectedAnimation = anim;
            }
        }

        if (selectedAnimation == null)
        {
            BetterVisualCues.Plugin.Log.LogError($"Failed to Find Animation for {ItemName}");
            return;
        }

        if (selectedAnimation.CodeOverride != null && codeOverrides.ContainsKey(selectedAnimation.CodeOverride))
        {
            codeOverrides[selectedAnimation.CodeOverride].UsedFinished(ItemName, item);
        }
        // Only the holder's own client broadcasts. Other clients run the same method locally but
        // send nothing.
        if (item.holderCharacter.IsLocal)
        {
            SteamComms.SendEvent(VisualCueEventType.CANCEL_USE_ANIM, "{}");
        }
        // Clearing the flag lets the next use call send a new PLAY event.
        playingAnimation = false;
    }

    /// <summary>
    /// Secondary counterpart of FinishedUse with the matching hook and event type. It clears the
    /// same flag that primary use sets.
    /// </summary>
    public static void FinishedSecondaryUse(string ItemName, Item item)
    {
        Animation selectedAnimation = null;
        foreach (var anim in animations)
        {
            if (ItemName.Contains(anim.ItemName))
            {
                selectedAnimation = anim;
            }
        }

        if (selectedAnimation == null)
        {
            BetterVisualCues.Plugin.Log.LogError($"Failed to Find Animation for {ItemName}");
            return;
        }

        if (selectedAnimation.CodeOverride != null && codeOverrides.ContainsKey(selectedAnimation.CodeOverride))
        {
            codeOverrides[selectedAnimation.CodeOverride].SecondaryUsedFinished(ItemName, item);
        }

        // Sends CANCEL_SECONDARY_USE_ANIM with an empty JSON object as its payload.
        if (item.holderCharacter.IsLocal)
        {
            SteamComms.SendEvent(VisualCueEventType.CANCEL_SECONDARY_USE_ANIM, "{}");
        }
        playingAnimation = false;
    }
    
    /// <summary>
    /// True from the first use call until a finish or cancel call. It holds one value for all
    /// items, whether the use is primary or secondary.
    /// </summary>
    private static bool playingAnimation;

    /// <summary>
    /// Meant to be called repeatedly while an item is in use, with progress as the use fraction.
    /// Each call runs every UseAnimation step whose time window contains progress, broadcasts
    /// PLAY_USE_ANIM once per use, and passes progress to the override's BeingUsed hook.
    /// </summary>
    public static void PlayUsingAnimation(String ItemName, Item item, float progress)
    {
        Animation selectedAnimation = null;
        foreach (var anim in animations)
        {
            if (ItemName.Contains(anim.ItemName))
            {
                selectedAnimation = anim;
            }
        }

        if (selectedAnimation == null)
        {
            BetterVisualCues.Plugin.Log.LogError($"Failed to Find Animation for {ItemName}");
            return;
        }

        if (selectedAnimation.UseAnimation != null)
        {
            foreach (var step in selectedAnimation.UseAnimation)
            {
                // A step without Time runs on every call. A step with Time fires while progress is
                // within 0.05 of it: Time 0.5 covers 0.45 to 0.55 inclusive, so one step can run
                // on several consecutive calls.
                if (step.Time == null || (progress >= step.Time - 0.05f && progress <= step.Time + 0.05f))
                {
                    if (step.SetMesh != null)
                    {
                        item.transform.Find(selectedAnimation.Objects[step.SetMesh.Object]).GetComponent<MeshFilter>()
                            .sharedMesh = MeshRegistry.Get(step.SetMesh.Mesh);
                    }

                    // SetActive takes the step's Enabled value, so the same action can show or
                    // hide a child.
                    if (step.SetObjectActive != null)
                    {
                        item.transform.Find(selectedAnimation.Objects[step.SetObjectActive.Object]).gameObject
                            .SetActive(step.SetObjectActive.Enabled);
                    }

                    // The X, Y and Z values are Euler angles in degrees. They replace the local
                    // rotation rather than adding to it.
                    if (step.SetObjectRotation != null)
                    {
                        item.transform.Find(selectedAnimation.Objects[step.SetObjectRotation.Object]).localRotation =
                            Quaternion.Euler(step.SetObjectRotation.X, step.SetObjectRotation.Y,
                                step.SetObjectRotation.Z);
                    }

                    if (step.SetObjectPosition != null)
                    {
                        item.transform.Find(selectedAnimation.Objects[step.SetObjectPosition.Object]).localPosition =
                            new Vector3(step.SetObjectPosition.X, step.SetObjectPosition.Y,
                                step.SetObjectPosition.Z);
                    }

                    // Each axis moves by a fresh random value between -MaxOffset and MaxOffset,
                    // added to the current local position. Since each firing starts from the
                    // position the last one left, repeated firings keep adding offsets, and a
                    // later SetObjectPosition is what puts the object back.
                    if (step.SetRandomPosition != null)
                    {
                        item.transform.Find(selectedAnimation.Objects[step.SetRandomPosition.Object]).localPosition =
                            new Vector3(
                                item.transform.Find(selectedAnimation.Objects[step.SetRandomPosition.Object])
                                    .localPosition.x +
                                UnityEngine.Random.Range(-step.SetRandomPosition.MaxOffset,
                                    step.SetRandomPosition.MaxOffset),
                                item.transform.Find(selectedAnimation.Objects[step.SetRandomPosition.Object])
                                    .localPosition.y +
                                UnityEngine.Random.Range(-step.SetRandomPosition.MaxOffset,
                                    step.SetRandomPosition.MaxOffset),
                                item.transform.Find(selectedAnimation.Objects[step.SetRandomPosition.Object])
                                    .localPosition.z +
                                UnityEngine.Random.Range(-step.SetRandomPosition.MaxOffset,
                                    step.SetRandomPosition.MaxOffset));
                    }

                    // Same padding and write-back of material slots as in ItemCreated, applied
                    // while the step's time window matches.
                    if (step.SetMaterialSlot != null)
                    {
                        var mats = new List<Material>();
                        foreach (var mat in item.transform.Find(selectedAnimation.Objects[step.SetMaterialSlot.Object])
                            .GetComponent<MeshRenderer>().sharedMaterials)
                        {
                            mats.Add(mat);
                        }

                        while (mats.Count - 1 < step.SetMaterialSlot.Slot)
                        {
                            mats.Add(null);
                        }

                        mats[step.SetMaterialSlot.Slot] = MaterialRegistry.GetMaterial(step.SetMaterialSlot.Material);
                    
                        item.transform.Find(selectedAnimation.Objects[step.SetMaterialSlot.Object])
                            .GetComponent<MeshRenderer>().sharedMaterials = mats.ToArray();
                    }

                    // Same prefab search and bone remapping as in ItemCreated. Here this is the
                    // last action in the step, so a missing prefab skips nothing else.
                    if (step.SetSkinnedMesh != null)
                    {
                        GameObject sourceSkinnedMeshPrefab = null;
                        foreach (var (key, value) in MeshRegistry.bundle)
                        {
                            foreach (var gameObject in value.LoadAllAssets<GameObject>())
                            {
                                if (gameObject.name == step.SetSkinnedMesh.Mesh)
                                {
                                    sourceSkinnedMeshPrefab = gameObject;
                                }
                            }
                        }

                        if (sourceSkinnedMeshPrefab == null)
                        {
                            continue;
                        }

                        Transform sourceRootBone = item.transform.Find(selectedAnimation.Objects[step.SetSkinnedMesh.RootBone]);

                        SkinnedMeshRenderer sourceSkinnedMeshRenderer =
                            sourceSkinnedMeshPrefab.GetComponentInChildren<SkinnedMeshRenderer>();
                        SkinnedMeshRenderer targetSkinnedMeshRenderer = item.transform.Find(selectedAnimation.Objects[step.SetSkinnedMesh.Object])
                            .GetComponent<SkinnedMeshRenderer>();
                        
                        // Build a dictionary of bone transforms (by name) from the sourceRootBone
                        Dictionary<string, Transform> boneDict = new Dictionary<string, Transform>();
                        foreach (Transform bone in sourceRootBone.GetComponentsInChildren<Transform>(true))
                        {
                            boneDict[bone.name] = bone;
                        }

                        // Create a new bones array for the target renderer.
                        Transform[] newBones = new Transform[sourceSkinnedMeshRenderer.bones.Length];
                        for (int i = 0; i < sourceSkinnedMeshRenderer.bones.Length; i++)
                        {
                            string boneName = sourceSkinnedMeshRenderer.bones[i].name;
                            if (boneDict.TryGetValue(boneName, out Transform mappedBone))
                            {
                                newBones[i] = mappedBone;
                            }
                            else
                            {
                                Debug.LogWarning($"Bone '{boneName}' not found on target skeleton.");
                            }
                        }

                        targetSkinnedMeshRenderer.sharedMesh = sourceSkinnedMeshRenderer.sharedMesh;
                        targetSkinnedMeshRenderer.bones = newBones;

                        // Optionally, update the root bone reference if needed:
                        if (sourceSkinnedMeshRenderer.rootBone != null &&
                            boneDict.TryGetValue(sourceSkinnedMeshRenderer.rootBone.name, out Transform newRootBone))
                        {
                            targetSkinnedMeshRenderer.rootBone = newRootBone;
                        }
                    }
                }
            }
        }
        
        // Sends only on the first call of a use, and only from the holder's own client. Later
        // calls see playingAnimation set and skip the broadcast.
        if (!playingAnimation && item.holderCharacter.IsLocal)
        {
            // The payload is the definition's ThirdPersonUseAnim, serialized with Newtonsoft.Json.
            AnimationData data = new AnimationData
            {
                ThirdPersonUseAnim = selectedAnimation.ThirdPersonUseAnim
            };
            SteamComms.SendEvent(VisualCueEventType.PLAY_USE_ANIM, JsonConvert.SerializeObject(data));
        }

        // The override sees progress on every call, including calls where no step's window
        // matches.
        if (selectedAnimation.CodeOverride != null && codeOverrides.ContainsKey(selectedAnimation.CodeOverride))
        {
            codeOverrides[selectedAnimation.CodeOverride].BeingUsed(ItemName, item, progress);
        }

        // Set after the broadcast, so the first call both sends and then marks the use as playing.
        playingAnimation = true;
    }

    /// <summary>
    /// Follows PlayUsingAnimation but reads SecondaryUseAnimation and sends
    /// PLAY_SECONDARY_USE_ANIM. It has no SetRandomPosition action and calls no override hook.
    /// </summary>
    public static void PlaySecondaryUsingAnimation(String ItemName, Item item, float progress)
    {
        Animation selectedAnimation = null;
        foreach (var anim in animations)
        {
            if (ItemName.Contains(anim.ItemName))
            {
                selectedAnimation = anim;
            }
        }

        if (selectedAnimation == null)
        {
            BetterVisualCues.Plugin.Log.LogError($"Failed to Find Animation for {ItemName}");
            return;
        }
        
        if (selectedAnimation.SecondaryUseAnimation != null)
        {
            foreach (var step in selectedAnimation.SecondaryUseAnimation)
            {
                // Same 0.05 window around Time as for primary use. A step with null Time runs on
                // every call.
                if (step.Time == null || (progress >= step.Time - 0.05f && progress <= step.Time + 0.05f))
                {
                    if (step.SetMesh != null)
                    {
                        item.transform.Find(selectedAnimation.Objects[step.SetMesh.Object]).GetComponent<MeshFilter>()
                            .sharedMesh = MeshRegistry.Get(step.SetMesh.Mesh);
                    }

                    if (step.SetObjectActive != null)
                    {
                        item.transform.Find(selectedAnimation.Objects[step.SetObjectActive.Object]).gameObject
                            .SetActive(step.SetObjectActive.Enabled);
                    }

                    if (step.SetObjectRotation != null)
                    {
                        item.transform.Find(selectedAnimation.Objects[step.SetObjectRotation.Object]).localRotation =
                            Quaternion.Euler(step.SetObjectRotation.X, step.SetObjectRotation.Y,
                                step.SetObjectRotation.Z);
                    }

                    if (step.SetObjectPosition != null)
                    {
                        item.transform.Find(selectedAnimation.Objects[step.SetObjectPosition.Object]).localPosition =
                            new Vector3(step.SetObjectPosition.X, step.SetObjectPosition.Y,
                                step.SetObjectPosition.Z);
                    }

                    if (step.SetMaterialSlot != null)
                    {
                        var mats = new List<Material>();
                        foreach (var mat in item.transform.Find(selectedAnimation.Objects[step.SetMaterialSlot.Object])
                            .GetComponent<MeshRenderer>().sharedMaterials)
                        {
                            mats.Add(mat);
                        }

                        while (mats.Count - 1 < step.SetMaterialSlot.Slot)
                        {
                            mats.Add(null);
                        }

                        mats[step.SetMaterialSlot.Slot] = MaterialRegistry.GetMaterial(step.SetMaterialSlot.Material);
                    
                        item.transform.Find(selectedAnimation.Objects[step.SetMaterialSlot.Object])
                            .GetComponent<MeshRenderer>().sharedMaterials = mats.ToArray();
                    }
                    // As in ItemCreated. It is the last action in the step, so its continue on a
                    // missing prefab skips nothing here.
                    if (step.SetSkinnedMesh != null)
                    {
                        GameObject sourceSkinnedMeshPrefab = null;
                        foreach (var (key, value) in MeshRegistry.bundle)
                        {
                            foreach (var gameObject in value.LoadAllAssets<GameObject>())
                            {
                                if (gameObject.name == step.SetSkinnedMesh.Mesh)
                                {
                                    sourceSkinnedMeshPrefab = gameObject;
                                }
                            }
                        }

                        if (sourceSkinnedMeshPrefab == null)
                        {
                            continue;
                        }

                        Transform sourceRootBone = item.transform.Find(selectedAnimation.Objects[step.SetSkinnedMesh.RootBone]);

                        SkinnedMeshRenderer sourceSkinnedMeshRenderer =
                            sourceSkinnedMeshPrefab.GetComponentInChildren<SkinnedMeshRenderer>();
                        SkinnedMeshRenderer targetSkinnedMeshRenderer = item.transform.Find(selectedAnimation.Objects[step.SetSkinnedMesh.Object])
                            .GetComponent<SkinnedMeshRenderer>();
                        
                        // Build a dictionary of bone transforms (by name) from the sourceRootBone
                        Dictionary<string, Transform> boneDict = new Dictionary<string, Transform>();
                        foreach (Transform bone in sourceRootBone.GetComponentsInChildren<Transform>(true))
                        {
                            boneDict[bone.name] = bone;
                        }

                        // Create a new bones array for the target renderer.
                        Transform[] newBones = new Transform[sourceSkinnedMeshRenderer.bones.Length];
                        for (int i = 0; i < sourceSkinnedMeshRenderer.bones.Length; i++)
                        {
                            string boneName = sourceSkinnedMeshRenderer.bones[i].name;
                            if (boneDict.TryGetValue(boneName, out Transform mappedBone))
                            {
                                newBones[i] = mappedBone;
                            }
                            else
                            {
                                Debug.LogWarning($"Bone '{boneName}' not found on target skeleton.");
                            }
                        }

                        targetSkinnedMeshRenderer.sharedMesh = sourceSkinnedMeshRenderer.sharedMesh;
                        targetSkinnedMeshRenderer.bones = newBones;

                        // Optionally, update the root bone reference if needed:
                        if (sourceSkinnedMeshRenderer.rootBone != null &&
                            boneDict.TryGetValue(sourceSkinnedMeshRenderer.rootBone.name, out Transform newRootBone))
                        {
                            targetSkinnedMeshRenderer.rootBone = newRootBone;
                        }
                    }
                }
            }
        }
        
        // Shares the flag with primary use. If a primary use already set it, this call sends no
        // PLAY event.
        if (!playingAnimation && item.holderCharacter.IsLocal)
        {
            AnimationData data = new AnimationData
            {
                ThirdPersonUseAnim = selectedAnimation.ThirdPersonUseAnim
            };
            // Carries the same ThirdPersonUseAnim field as the primary PLAY event.
            SteamComms.SendEvent(VisualCueEventType.PLAY_SECONDARY_USE_ANIM, JsonConvert.SerializeObject(data));
        }

        playingAnimation = true;
    }

    /// <summary>
    /// Undoes a primary use by running CancelUseAnimation steps with no time check, then calls
    /// UseCanceled, broadcasts CANCEL_USE_ANIM when the holder is local, and clears the flag.
    /// </summary>
    public static void CancelAnimation(string ItemName, Item item)
    {
        Animation selectedAnimation = null;
        foreach (var anim in animations)
        {
            if (ItemName.Contains(anim.ItemName))
            {
                selectedAnimation = anim;
            }
        }

        if (selectedAnimation == null)
        {
            BetterVisualCues.Plugin.Log.LogError($"Failed to Find Animation for {ItemName}");
            return;
        }
        
        if (selectedAnimation.CancelUseAnimation != null)
        {
            foreach (var step in selectedAnimation.CancelUseAnimation)
            {
                // Puts back the mesh ItemCreated recorded under the same tag. If nothing was
                // stored under that tag, the child gets whatever GetOriginal returns for a missing
                // key.
                if (step.SetOriginalMesh != null)
                {
                    string tag = selectedAnimation.ItemName;
                    if (step.SetOriginalMesh.Tag != null)
                    {
                        tag = step.SetOriginalMesh.Tag;
                    }
                    item.transform.Find(selectedAnimation.Objects[step.SetOriginalMesh.Object]).GetComponent<MeshFilter>()
                        .sharedMesh = MeshRegistry.GetOriginal(tag);
                }

                if (step.SetOriginalSkinnedMesh != null)
                {
                    string tag = selectedAnimation.ItemName;
                    if (step.SetOriginalSkinnedMesh.Tag != null)
                    {
                        tag = step.SetOriginalSkinnedMesh.Tag;
                    }

                    // Restores the recorded mesh onto the child's SkinnedMeshRenderer. The bones
                    // array is left unchanged.
                    item.transform.Find(selectedAnimation.Objects[step.SetOriginalSkinnedMesh.Object]).GetComponent<SkinnedMeshRenderer>()
                        .sharedMesh = MeshRegistry.GetOriginal(tag);
                }

                // Here the skinned mesh action comes before the object, rotation, position and
                // material actions. A missing prefab makes continue skip all of those for this
                // step.
                if (step.SetSkinnedMesh != null)
                {
                    GameObject sourceSkinnedMeshPrefab = null;
                    foreach (var (key, value) in MeshRegistry.bundle)
                    {
                        foreach (var gameObject in value.LoadAllAssets<GameObject>())
                        {
                            if (gameObject.name == step.SetSkinnedMesh.Mesh)
                            {
                                sourceSkinnedMeshPrefab = gameObject;
                            }
                        }
                    }

                    if (sourceSkinnedMeshPrefab == null)
                    {
                        continue;
                    }

                    Transform sourceRootBone = item.transform.Find(selectedAnimation.Objects[step.SetSkinnedMesh.RootBone]);

                    SkinnedMeshRenderer sourceSkinnedMeshRenderer =
                        sourceSkinnedMeshPrefab.GetComponentInChildren<SkinnedMeshRenderer>();
                    SkinnedMeshRenderer targetSkinnedMeshRenderer = item.transform.Find(selectedAnimation.Objects[step.SetSkinnedMesh.Object])
                        .GetComponent<SkinnedMeshRenderer>();
                    
                    // Build a dictionary of bone transforms (by name) from the sourceRootBone
                    Dictionary<string, Transform> boneDict = new Dictionary<string, Transform>();
                    foreach (Transform bone in sourceRootBone.GetComponentsInChildren<Transform>(true))
                    {
                        boneDict[bone.name] = bone;
                    }

                    // Create a new bones array for the target renderer.
                    Transform[] newBones = new Transform[sourceSkinnedMeshRenderer.bones.Length];
                    for (int i = 0; i < sourceSkinnedMeshRenderer.bones.Length; i++)
                    {
                        string boneName = sourceSkinnedMeshRenderer.bones[i].name;
                        if (boneDict.TryGetValue(boneName, out Transform mappedBone))
                        {
                            newBones[i] = mappedBone;
                        }
                        else
                        {
                            Debug.LogWarning($"Bone '{boneName}' not found on target skeleton.");
                        }
                    }

                    targetSkinnedMeshRenderer.sharedMesh = sourceSkinnedMeshRenderer.sharedMesh;
                    targetSkinnedMeshRenderer.bones = newBones;

                    // Optionally, update the root bone reference if needed:
                    if (sourceSkinnedMeshRenderer.rootBone != null &&
                        boneDict.TryGetValue(sourceSkinnedMeshRenderer.rootBone.name, out Transform newRootBone))
                    {
                        targetSkinnedMeshRenderer.rootBone = newRootBone;
                    }
                }

                if (step.SetObjectActive != null)
                {
                    item.transform.Find(selectedAnimation.Objects[step.SetObjectActive.Object]).gameObject
                        .SetActive(step.SetObjectActive.Enabled);
                }

                // Rotation is set in local space, so the parent's transform still applies on top
                // of it.
                if (step.SetObjectRotation != null)
                {
                    item.transform.Find(selectedAnimation.Objects[step.SetObjectRotation.Object]).localRotation =
                        Quaternion.Euler(step.SetObjectRotation.X, step.SetObjectRotation.Y,
                            step.SetObjectRotation.Z);
                }

                if (step.SetObjectPosition != null)
                {
                    item.transform.Find(selectedAnimation.Objects[step.SetObjectPosition.Object]).localPosition =
                        new Vector3(step.SetObjectPosition.X, step.SetObjectPosition.Y,
                            step.SetObjectPosition.Z);
                }
                // Same padding and write-back of material slots as in ItemCreated.
                if (step.SetMaterialSlot != null)
                {
                    var mats = new List<Material>();
                    foreach (var mat in item.transform.Find(selectedAnimation.Objects[step.SetMaterialSlot.Object])
                        .GetComponent<MeshRenderer>().sharedMaterials)
                    {
                        mats.Add(mat);
                    }

                    while (mats.Count - 1 < step.SetMaterialSlot.Slot)
                    {
                        mats.Add(null);
                    }

                    mats[step.SetMaterialSlot.Slot] = MaterialRegistry.GetMaterial(step.SetMaterialSlot.Material);
                    
                    item.transform.Find(selectedAnimation.Objects[step.SetMaterialSlot.Object])
                        .GetComponent<MeshRenderer>().sharedMaterials = mats.ToArray();
                }

                // Replaces the child's material list with an empty array, so its renderer has no
                // materials left.
                if (step.ClearMaterials != null)
                {
                    item.transform.Find(selectedAnimation.Objects[step.ClearMaterials.Object])
                        .GetComponent<MeshRenderer>().sharedMaterials = Array.Empty<Material>();
                }
            }
        }

        // The hook runs after the cancel steps, so it sees the restored state.
        if (selectedAnimation.CodeOverride != null && codeOverrides.ContainsKey(selectedAnimation.CodeOverride))
        {
            codeOverrides[selectedAnimation.CodeOverride].UseCanceled(ItemName, item);
        }
        if (item.holderCharacter.IsLocal)
        {
            SteamComms.SendEvent(VisualCueEventType.CANCEL_USE_ANIM, "{}");
        }
        // Cleared last, after the hook and the broadcast.
        playingAnimation = false;
    }

    /// <summary>
    /// Secondary counterpart of CancelAnimation, reading CancelSecondaryUseAnimation. It calls no
    /// override hook before broadcasting CANCEL_SECONDARY_USE_ANIM and clearing the flag.
    /// </summary>
    public static void CancelSecondaryAnimation(String ItemName, Item item)
    {
        Animation selectedAnimation = null;
        foreach (var anim in animations)
        {
            if (ItemName.Contains(anim.ItemName))
            {
                selectedAnimation = anim;
            }
        }

        if (selectedAnimation == null)
        {
            BetterVisualCues.Plugin.Log.LogError($"Failed to Find Animation for {ItemName}");
            return;
        }
        
        if (selectedAnimation.CancelSecondaryUseAnimation != null)
        {
            foreach (var step in selectedAnimation.CancelSecondaryUseAnimation)
            {
                // Restores from the same tag rule as CancelAnimation: the step's Tag, or else the
                // definition's ItemName.
                if (step.SetOriginalMesh != null)
                {
                    string tag = selectedAnimation.ItemName;
                    if (step.SetOriginalMesh.Tag != null)
                    {
                        tag = step.SetOriginalMesh.Tag;
                    }
                    item.transform.Find(selectedAnimation.Objects[step.SetOriginalMesh.Object]).GetComponent<MeshFilter>()
                        .sharedMesh = MeshRegistry.GetOriginal(tag);
                }

                if (step.SetOriginalSkinnedMesh != null)
                {
                    string tag = selectedAnimation.ItemName;
                    if (step.SetOriginalSkinnedMesh.Tag != null)
                    {
                        tag = step.SetOriginalSkinnedMesh.Tag;
                    }

                    item.transform.Find(selectedAnimation.Objects[step.SetOriginalSkinnedMesh.Object]).GetComponent<SkinnedMeshRenderer>()
                        .sharedMesh = MeshRegistry.GetOriginal(tag);
                }

                // Object, rotation and position actions come before the material and skinned mesh
                // actions in this method's step order.
                if (step.SetObjectActive != null)
                {
                    item.transform.Find(selectedAnimation.Objects[step.SetObjectActive.Object]).gameObject
                        .SetActive(step.SetObjectActive.Enabled);
                }

                if (step.SetObjectRotation != null)
                {
                    item.transform.Find(selectedAnimation.Objects[step.SetObjectRotation.Object]).localRotation =
                        Quaternion.Euler(step.SetObjectRotation.X, step.SetObjectRotation.Y,
                            step.SetObjectRotation.Z);
                }

                if (step.SetObjectPosition != null)
                {
                    item.transform.Find(selectedAnimation.Objects[step.SetObjectPosition.Object]).localPosition =
                        new Vector3(step.SetObjectPosition.X, step.SetObjectPosition.Y,
                            step.SetObjectPosition.Z);
                }
                // Same padding and write-back of material slots as in ItemCreated.
                if (step.SetMaterialSlot != null)
                {
                    var mats = new List<Material>();
                    foreach (var mat in item.transform.Find(selectedAnimation.Objects[step.SetMaterialSlot.Object])
                        .GetComponent<MeshRenderer>().sharedMaterials)
                    {
                        mats.Add(mat);
                    }

                    while (mats.Count - 1 < step.SetMaterialSlot.Slot)
                    {
                        mats.Add(null);
                    }

                    mats[step.SetMaterialSlot.Slot] = MaterialRegistry.GetMaterial(step.SetMaterialSlot.Material);
                    
                    item.transform.Find(selectedAnimation.Objects[step.SetMaterialSlot.Object])
                        .GetComponent<MeshRenderer>().sharedMaterials = mats.ToArray();
                }
                // If a step has both SetMaterialSlot and ClearMaterials, the clear runs second and
                // removes the slot just set.
                if (step.ClearMaterials != null)
                {
                    item.transform.Find(selectedAnimation.Objects[step.ClearMaterials.Object])
                        .GetComponent<MeshRenderer>().sharedMaterials = Array.Empty<Material>();
                }
                // The skinned mesh action is last here, so a missing prefab skips nothing else in
                // the step.
                if (step.SetSkinnedMesh != null)
                {
                    GameObject sourceSkinnedMeshPrefab = null;
                    foreach (var (key, value) in MeshRegistry.bundle)
                    {
                        foreach (var gameObject in value.LoadAllAssets<GameObject>())
                        {
                            if (gameObject.name == step.SetSkinnedMesh.Mesh)
                            {
                                sourceSkinnedMeshPrefab = gameObject;
                            }
                        }
                    }

                    if (sourceSkinnedMeshPrefab == null)
                    {
                        continue;
                    }

                    Transform sourceRootBone = item.transform.Find(selectedAnimation.Objects[step.SetSkinnedMesh.RootBone]);

                    SkinnedMeshRenderer sourceSkinnedMeshRenderer =
                        sourceSkinnedMeshPrefab.GetComponentInChildren<SkinnedMeshRenderer>();
                    SkinnedMeshRenderer targetSkinnedMeshRenderer = item.transform.Find(selectedAnimation.Objects[step.SetSkinnedMesh.Object])
                        .GetComponent<SkinnedMeshRenderer>();
                    
                    // Build a dictionary of bone transforms (by name) from the sourceRootBone
                    Dictionary<string, Transform> boneDict = new Dictionary<string, Transform>();
                    foreach (Transform bone in sourceRootBone.GetComponentsInChildren<Transform>(true))
                    {
                        boneDict[bone.name] = bone;
                    }

                    // Create a new bones array for the target renderer.
                    Transform[] newBones = new Transform[sourceSkinnedMeshRenderer.bones.Length];
                    for (int i = 0; i < sourceSkinnedMeshRenderer.bones.Length; i++)
                    {
                        string boneName = sourceSkinnedMeshRenderer.bones[i].name;
                        if (boneDict.TryGetValue(boneName, out Transform mappedBone))
                        {
                            newBones[i] = mappedBone;
                        }
                        else
                        {
                            Debug.LogWarning($"Bone '{boneName}' not found on target skeleton.");
                        }
                    }

                    targetSkinnedMeshRenderer.sharedMesh = sourceSkinnedMeshRenderer.sharedMesh;
                    targetSkinnedMeshRenderer.bones = newBones;

                    // Optionally, update the root bone reference if needed:
                    if (sourceSkinnedMeshRenderer.rootBone != null &&
                        boneDict.TryGetValue(sourceSkinnedMeshRenderer.rootBone.name, out Transform newRootBone))
                    {
                        targetSkinnedMeshRenderer.rootBone = newRootBone;
                    }
                }
            }
        }

        // There is no hook call before this broadcast, unlike CancelAnimation.
        if (item.holderCharacter.IsLocal)
        {
            SteamComms.SendEvent(VisualCueEventType.CANCEL_SECONDARY_USE_ANIM, "{}");
        }
        playingAnimation = false;
    }

    /// <summary>
    /// Runs no steps. It only forwards the instance data to the override's ItemDataUpdated hook,
    /// and a definition without a registered override makes it do nothing beyond the lookup.
    /// </summary>
    public static void ItemDataUpdated(string ItemName, ItemInstanceData instanceData, Item item)
    {
        Animation selectedAnimation = null;
        foreach (var anim in animations)
        {
            if (ItemName.Contains(anim.ItemName))
            {
                selectedAnimation = anim;
            }
        }

        if (selectedAnimation == null)
        {
            BetterVisualCues.Plugin.Log.LogError($"Failed to Find Animation for {ItemName}");
            return;
        }

        if (selectedAnimation.CodeOverride != null && codeOverrides.ContainsKey(selectedAnimation.CodeOverride))
        {
            codeOverrides[selectedAnimation.CodeOverride].ItemDataUpdated(ItemName, instanceData, item);
        }
    }
    
    /// <summary>
    /// Empties both definition lists so Init can load them fresh. Registered overrides and the
    /// playingAnimation flag are left unchanged.
    /// </summary>
    public static void Unload()
    {
        animations.Clear();
        supportedItemNames.Clear();
    }
}
