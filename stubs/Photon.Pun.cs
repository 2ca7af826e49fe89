// Stand-in for Photon PUN, the game's networking service: the room's players, raised events and
// RPCs on a PhotonView. What this client sends is recorded; nothing leaves the process.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ExitGames.Client.Photon;
using Photon.Realtime;
using UnityEngine;
namespace Photon.Pun;

public record RaisedEvent(byte Code, object? Content, RaiseEventOptions Options);

public static class PhotonNetwork
{
    public static LoadBalancingClient NetworkingClient { get; } = new();
    public static Player[] PlayerList { get; set; } = Array.Empty<Player>();
    public static Player? LocalPlayer { get; set; }
    public static List<RaisedEvent> RaisedEvents { get; } = new();
    /// <summary>
    /// Records the event; this client receives it too only when the receivers include it.
    /// </summary>
    public static bool RaiseEvent(byte eventCode, object eventContent, RaiseEventOptions raiseEventOptions, SendOptions sendOptions)
    {
        RaisedEvents.Add(new RaisedEvent(eventCode, eventContent, raiseEventOptions));
        if (raiseEventOptions.Receivers == ReceiverGroup.All)
        {
            NetworkingClient.OnEvent(new EventData { Code = eventCode, CustomData = eventContent, Sender = LocalPlayer?.ActorNumber ?? 0 });
        }
        return true;
    }
}

public enum RpcTarget
{
    All,
    Others,
}

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute
{
}

public record SentRpc(string Method, RpcTarget Target, object[] Parameters);

public class PhotonView : MonoBehaviour
{
    public Player? Owner { get; set; }
    public List<SentRpc> SentRpcs { get; } = new();
    /// <summary>
    /// What is sent is a copy of the parameters taken at the call, as the network would carry it.
    /// With All, the PunRPC method also runs here at once, with the parameters themselves.
    /// </summary>
    public void RPC(string methodName, RpcTarget target, params object[] parameters)
    {
        SentRpcs.Add(new SentRpc(methodName, target, parameters.Select(p => p is ICloneable c ? c.Clone() : p).ToArray()));
        if (target != RpcTarget.All)
        {
            return;
        }
        foreach (var component in gameObject.Components.ToArray())
        {
            var method = component.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (method?.GetCustomAttribute<PunRPC>() != null)
            {
                method.Invoke(component, parameters);
            }
        }
    }
}
