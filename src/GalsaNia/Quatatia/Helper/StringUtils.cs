/*
 * Formats numbers with a localized thousands separator and keeps any fractional part.
 */
using System;
using GalsaNia.Quatatia.Services;
using UnityEngine;

namespace GalsaNia.Quatatia.Helper
{

  public static class StringUtils
  {
    /// <summary>
    /// Example with the separator ",": for 1234567.5, result starts as "1234567". The loop moves
    /// "567" and then "234" into units, giving "234,567", and leaves "1". Prefixing that gives
    /// "1,234,567", and the remainder 0.5 appends ".5".
    /// </summary>
    public static string FormatNumber(float value)
    {
      var units = string.Empty;
      var result = (((int)value) + string.Empty);
      var remainder = value - (float)Math.Floor(value);

      // A leading minus sign is not counted as a digit, so -123 stays ungrouped.
      while (result.Length > (result.StartsWith("-") ? 4 : 3))
      {
        if (units != string.Empty)
          units = Loca.Get("string_format_separator_thousand") + units;
        units = result.Substring(result.Length - 3, 3) + units;
        result = result.Substring(0, result.Length - 3);
      }

      if (result.Length != 0)
      {
        // With fewer than three grouped digits, units is still empty and the short number is used
        // on its own; for example, 42 gives "42".
        if (units.Length >= 3)
          units = result + Loca.Get("string_format_separator_thousand") + units;
        else
          units = result;
      }
      if (remainder > 0.0f)
        units += remainder.ToString().Substring(1);

      return units;
    }

    public static string ReplaceHtmlChars(string str)
    {
      return str;
    }
  }
}
