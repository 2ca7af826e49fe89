namespace MelsaVan.BetterVisualCues;
/// <summary>
/// What a visual-cue event tells the other players about the sender's third-person animation.
/// </summary>
public enum VisualCueEventType
{
    PLAY_USE_ANIM,
    CANCEL_USE_ANIM,
    PLAY_SECONDARY_USE_ANIM,
    CANCEL_SECONDARY_USE_ANIM
}
