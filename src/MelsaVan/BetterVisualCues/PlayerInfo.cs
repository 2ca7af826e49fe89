/*
 * Holds a player's id and nickname, both required at initialization.
 */
namespace MelsaVan.BetterVisualCues;
public class PlayerInfo
{
    public required string id { get; set; }
    public required string nickname { get; set; }
}
