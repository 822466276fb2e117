/*
 * Something the player can help by clicking: whether help is allowed, the clicks and duration
 * needed, info text, and help and sound callbacks.
 */
namespace GalsaNia.Quatatia.Modules.PlayerHelp
{
  public interface IPlayerHelpTarget
  {
    bool PlayerMayHelp { get; }
    void ShowCantHelpCause();
    int ClicksNeeded { get; }
    int ClickDuration { get; }
    string InfoText { get; }
    void UsePlayerHelp();
    void PlayHelpSoundEffect();
    void OnPlayerHelpClick();
  }
}
