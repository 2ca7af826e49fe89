// Stand-in for Photon's transport types: an event as it arrives, and the send options.
namespace ExitGames.Client.Photon;

public class EventData
{
    public byte Code { get; set; }
    public object? CustomData { get; set; }
    public int Sender { get; set; }
}

public struct SendOptions
{
    public bool Reliability { get; set; }
    public static readonly SendOptions SendUnreliable = new() { Reliability = false };
}
