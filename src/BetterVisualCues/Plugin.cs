using BepInEx;
using BepInEx.Logging;
namespace BetterVisualCues;
/// <summary>
/// The plug-in that BepInEx creates in the game.
/// </summary>
[BepInPlugin("MelsaVan.BetterVisualCues", "BetterVisualCues", "1.0.0")]
public class Plugin : BaseUnityPlugin
{
    internal static ManualLogSource Log = null!;
    private void Awake()
    {
        Log = Logger;
    }
}
