/*
 * Data contract for a news category with an object-typed id, which matches the object-typed
 * CategoryId of INewsGroupData, plus a thumbnail string and a title.
 */
namespace Alvario.Modules.NewsLetter.Model {
  public interface INewsCategoryData {
		object Id { get; set; }
		string Thumbnail { get; set; }
    string Title { get; set; }
  }
}
