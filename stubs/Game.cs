// Stand-in for the game's own classes that the plug-in reads and patches: items with their use
// cycle and instance data, characters, the item shake and the pause menu. The use cycle does the
// plain work (progress over frames, finish, cancel); nothing is drawn or heard.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Photon.Pun;
using UnityEngine;

public enum DataEntryKey
{
    ItemUses,
}

public class DataEntryValue : ICloneable
{
    public object Clone() => MemberwiseClone();
}

public class OptionableIntItemData : DataEntryValue
{
    public int Value { get; set; }
}

public class ItemInstanceData : ICloneable
{
    public Dictionary<DataEntryKey, DataEntryValue> data { get; } = new();
    public bool HasData(DataEntryKey key) => data.ContainsKey(key);
    public object Clone()
    {
        var copy = new ItemInstanceData();
        foreach (var (key, value) in data)
        {
            copy.data[key] = (DataEntryValue)value.Clone();
        }
        return copy;
    }
}

public static class GUIManager
{
    public static bool InPauseMenu { get; set; }
}

public class Character : MonoBehaviour
{
    public static List<Character> AllCharacters { get; } = new();
    public PhotonView view => GetComponent<PhotonView>()!;
    public bool IsLocal => view.Owner == PhotonNetwork.LocalPlayer;
    private void Awake()
    {
        AllCharacters.Add(this);
    }
    private void OnDestroy()
    {
        AllCharacters.Remove(this);
    }
}

/// <summary>
/// The methods that the plug-in patches are kept from inlining, so that their patches run on every call.
/// </summary>
public class Item : MonoBehaviour
{
    public Character holderCharacter = null!;
    public float castProgress;
    public bool isUsingPrimary;
    public bool isUsingSecondary;
    public bool finishedCast;
    /// <summary>
    /// Seconds a use takes.
    /// </summary>
    public float usingTimePrimary = 1f;
    public ItemInstanceData data = new();
    public PhotonView view => GetComponent<PhotonView>()!;
    public bool HasData(DataEntryKey key) => data.HasData(key);
    public T GetData<T>(DataEntryKey key) where T : DataEntryValue => (T)data.data[key];
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Start()
    {
    }
    /// <summary>
    /// One frame of holding the primary use; the cast finishes when progress reaches 1.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ContinueUsePrimary()
    {
        if (!isUsingPrimary)
        {
            isUsingPrimary = true;
            finishedCast = false;
        }
        if (Advance())
        {
            FinishCastPrimary();
        }
    }
    /// <summary>
    /// A finished primary use spends one of the item's uses, where it counts them.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void FinishCastPrimary()
    {
        if (HasData(DataEntryKey.ItemUses) && GetData<OptionableIntItemData>(DataEntryKey.ItemUses).Value > 0)
        {
            GetData<OptionableIntItemData>(DataEntryKey.ItemUses).Value -= 1;
        }
        finishedCast = true;
        isUsingPrimary = false;
        castProgress = 0f;
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void CancelUsePrimary()
    {
        isUsingPrimary = false;
        castProgress = 0f;
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ContinueUseSecondary()
    {
        if (!isUsingSecondary)
        {
            isUsingSecondary = true;
            finishedCast = false;
        }
        if (Advance())
        {
            FinishCastSecondary();
        }
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void FinishCastSecondary()
    {
        finishedCast = true;
        isUsingSecondary = false;
        castProgress = 0f;
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void CancelUseSecondary()
    {
        isUsingSecondary = false;
        castProgress = 0f;
    }
    /// <summary>
    /// Moves the cast on by this frame's time; true once it is complete.
    /// </summary>
    private bool Advance()
    {
        castProgress = Math.Min(1f, castProgress + Time.deltaTime / usingTimePrimary);
        return castProgress >= 1f;
    }
    [PunRPC]
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetItemInstanceDataRPC(ItemInstanceData instanceData)
    {
        data = instanceData;
    }
}

/// <summary>
/// Keeps each position it was played at.
/// </summary>
public class SFX_Instance
{
    public List<Vector3> PlayedAt { get; } = new();
    public void Play(Vector3 pos)
    {
        PlayedAt.Add(pos);
    }
}

/// <summary>
/// Keeps each camera shake added: amount, duration and scale.
/// </summary>
public class GamefeelHandler
{
    public static GamefeelHandler instance { get; } = new();
    public List<(float amount, float duration, float scale)> PerlinShakes { get; } = new();
    public void AddPerlinShake(float amount, float duration, float scale)
    {
        PerlinShakes.Add((amount, duration, scale));
    }
}

public class ItemVFX : MonoBehaviour
{
    public Item item = null!;
    public float shakeAmount;
    public SFX_Instance[] doneSFX = Array.Empty<SFX_Instance>();
    public float castProgress;
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Shake()
    {
        GamefeelHandler.instance.AddPerlinShake(item.castProgress * shakeAmount, 0.2f, 15f);
        castProgress = item.castProgress;
    }
}
