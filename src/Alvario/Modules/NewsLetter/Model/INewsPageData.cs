/*
 * Extends INewsEntityData, and so its IComparable contract, with string collections for titles,
 * descriptions, links and images, plus a layout group name and an integer priority.
 */
namespace Alvario.Modules.NewsLetter.Model {
  using System.Collections.Generic;

  public interface INewsPageData : INewsEntityData {
    ICollection<string> Titles { get; set; }

    ICollection<string> Descriptions { get; set; }

    ICollection<string> Links { get; set; }

    ICollection<string> Images { get; set; }

    string LayoutGroup { get; set; }

    int Priority { get; set; }
  }
}
