using System.IO;
using BepInEx;
using BepInEx.Logging;
using HarmonyLib;
using Newtonsoft.Json;
using UnityEngine;
namespace BetterVisualCues;
/// <summary>
/// The plug-in that BepInEx creates in the game. Awake loads the art, the code overrides and the
/// definitions, listens for other players' visual cues and patches the game's items.
/// </summary>
[BepInPlugin("MelsaVan.BetterVisualCues", "BetterVisualCues", "1.0.0")]
public class Plugin : BaseUnityPlugin
{
    internal static ManualLogSource Log = null!;
    private readonly Harmony harmony = new Harmony("MelsaVan.BetterVisualCues");
    private void Awake()
    {
        Log = Logger;
        var folder = Path.GetDirectoryName(typeof(Plugin).Assembly.Location)!;
        foreach (var file in Directory.GetFiles(Path.Combine(folder, "AssetBundles")))
        {
            MeshRegistry.bundle[Path.GetFileName(file)] = AssetBundle.LoadFromFile(file);
        }
        // The names are the CodeOverride values that the definitions use.
        AnimationHandler.registerCodeOverride("AntiZooka", new AntiZookaCodeOverride());
        AnimationHandler.registerCodeOverride("CureAll", new CureAllCodeOverride());
        AnimationHandler.registerCodeOverride("ChainLauncher", new ChainLauncherCodeOverride());
        AnimationHandler.registerCodeOverride("RopeCannon", new RopeCannonCodeOverride());
        AnimationHandler.Init();
        SteamComms.Init(OnVisualCue);
        harmony.PatchAll(typeof(Plugin).Assembly);
        Log.LogInfo("BetterVisualCues loaded");
    }
    private void OnDestroy()
    {
        AnimationHandler.Unload();
        SteamComms.Unload();
        harmony.UnpatchAll(harmony.Id);
    }
    /// <summary>
    /// Plays another player's use animation on that player's character, or stops it with the land
    /// animation. SteamComms gives the sender's NickName as its id.
    /// </summary>
    private static void OnVisualCue(string playerId, VisualCueEventType eventType, string json)
    {
        var character = Character.AllCharacters.Find(c => c.view.Owner?.NickName == playerId);
        if (character == null)
        {
            return;
        }
        var animator = character.gameObject.GetComponentInChildren<Animator>();
        if (eventType == VisualCueEventType.PLAY_USE_ANIM || eventType == VisualCueEventType.PLAY_SECONDARY_USE_ANIM)
        {
            animator.Play(JsonConvert.DeserializeObject<AnimationData>(json).ThirdPersonUseAnim);
        }
        else
        {
            animator.Play("A_Scout_Land");
        }
    }
}
