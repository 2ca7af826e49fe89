/*
 * Carries visual cue events between players as a Photon custom event with code 187. The payload is
 * the event type as an int followed by a JSON string. Init stores a single handler and subscribes
 * OnEvent to incoming events. OnEvent drops other codes, turns the sender's actor number into a
 * player id and calls the handler. Player ids here are Photon nicknames.
 */
using System.Linq;
namespace MelsaVan.BetterVisualCues;
public class AnimationData
{
    public required string ThirdPersonUseAnim { get; set; }
}
public class SteamComms
{
    internal const byte VISUAL_CUE_EVENT_CODE = 187;
    public static SteamComms instance = new();
    private System.Action<string, VisualCueEventType, string>? EventHandle;
    public static void Init(System.Action<string, VisualCueEventType, string> handle)
    {
        instance.EventHandle = handle;
        // Each Init adds another subscription and each Unload removes one, so calling Init twice
        // makes OnEvent run twice per event.
        Photon.Pun.PhotonNetwork.NetworkingClient.EventReceived += OnEvent;
    }
    public static void Unload()
    {
        instance.EventHandle = null;
        Photon.Pun.PhotonNetwork.NetworkingClient.EventReceived -= OnEvent;
    }
    public static void SendEvent(VisualCueEventType eventType, string json, Photon.Realtime.ReceiverGroup who = Photon.Realtime.ReceiverGroup.Others)
    {
        object[] payload = { (int)eventType, json };
        var options = new Photon.Realtime.RaiseEventOptions() { Receivers = who };
        // Sent unreliably, so an event can be lost or arrive out of order. The default receiver
        // group leaves out the sender.
        Photon.Pun.PhotonNetwork.RaiseEvent(VISUAL_CUE_EVENT_CODE, payload, options, ExitGames.Client.Photon.SendOptions.SendUnreliable);
    }
    public static PlayerInfo[] AllPlayers()
    {
        return Photon.Pun.PhotonNetwork.PlayerList.Select(c => new PlayerInfo() { id = c.NickName, nickname = c.NickName }).ToArray();
    }
    public static string? PhotonIdToString(int actorNumber)
    {
        var player = Photon.Pun.PhotonNetwork.PlayerList.FirstOrDefault(c => c.ActorNumber == actorNumber);
        if (player == null)
        {
            return null;
        }
        var nickname = player.NickName;
        // Ids equal nicknames, so this returns the sender's nickname when the actor number matches
        // a listed player, and null otherwise.
        var idLookup = SteamComms.AllPlayers().ToLookup(p => p.nickname, p => p.id);
        if (!idLookup.Contains(nickname))
        {
            return null;
        }
        return idLookup[nickname].First();
    }
    public static void OnEvent(ExitGames.Client.Photon.EventData e)
    {
        if (e.Code != VISUAL_CUE_EVENT_CODE)
        {
            return;
        }
        object[] payload = (object[])e.CustomData;
        var playerId = PhotonIdToString(e.Sender);
        if (playerId == null)
        {
            return;
        }
        var evt = (VisualCueEventType)(int)payload[0];
        var json = (string)payload[1];
        instance.EventHandle?.Invoke(playerId, evt, json);
    }
}
