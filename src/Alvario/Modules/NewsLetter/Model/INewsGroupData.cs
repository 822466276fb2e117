namespace Alvario.Modules.NewsLetter.Model {
  using System.Collections.Generic;

  public interface INewsGroupData : INewsEntityData {
  /// <summary>
  /// The entries in the group; a group is also an entity itself.
  /// </summary>
  ICollection<INewsEntityData> NewsEntities { get; set; }

    /// <summary>
    /// Set the title of the news. The title can be shown on the categoryButton.
    /// </summary>
    string Title { get; set; }

    /// <summary>
    /// Set this as the CategoryId of the VONewsCategory. It can be used to show different categories
    /// on the client side.
    /// </summary>
    object CategoryId { get; set; }
  }
}
