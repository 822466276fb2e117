/*
 * Extension method that reports whether two sequences share any element, comparing every pair with
 * Equals.
 */
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Helper
{
  public static class ListUtils
  {
    public static bool ContainsAny<T>(this IEnumerable<T> myList, IEnumerable<T> anotherList)
    {
      foreach (T item1 in myList)
      {
        foreach (T item2 in anotherList)
        {
          // Returns at the first match, and an empty sequence on either side gives false. Up to
          // m×n comparisons are made.
          if (item1.Equals(item2))
          {
            return true;
          }
        }
      }
      return false;
    }
  }
}
