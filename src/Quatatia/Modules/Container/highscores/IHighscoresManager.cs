/*
 * Declares highscore categories and filters, and a query that returns a HighscoresList for one
 * category and filter pair.
 */
namespace Quatatia.Modules.Container.highscores {
  public enum HighscoresType {
    Deco,
    Relish,
    Nature,
    Produce,
    Build,
  }

  public enum HighscoresFilter {
    Evolevel,
    Friends
  }
  
  public interface IHighscoresManager {
    HighscoresList GetHighscores(HighscoresType type, HighscoresFilter filter);
  }
}
