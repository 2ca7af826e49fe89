// Stand-in for Photon Realtime, the game's networking service: players in the room, event options
// and the client that hands incoming events on. No server is reached.
using System;
using ExitGames.Client.Photon;
namespace Photon.Realtime;

public class Player
{
    public Player(int actorNumber, string nickName)
    {
        ActorNumber = actorNumber;
        NickName = nickName;
    }
    public int ActorNumber { get; }
    public string NickName { get; set; }
}

public enum ReceiverGroup
{
    Others,
    All,
}

public class RaiseEventOptions
{
    public ReceiverGroup Receivers { get; set; }
}

public class LoadBalancingClient
{
    public event Action<EventData>? EventReceived;
    /// <summary>
    /// Where an event from the room arrives, from another player or from this client's own RaiseEvent.
    /// </summary>
    public void OnEvent(EventData photonEvent)
    {
        EventReceived?.Invoke(photonEvent);
    }
}
