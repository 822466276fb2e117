/*
 * Comparison methods for sorting Transforms by name, by local x, or by local y.
 */
using System;
using UnityEngine;
using System.Globalization;

class Sorting
{
	public Sorting ()  {}  // Default constructor.

	public static int SortByName(Transform a, Transform b)
	{
		return string.Compare(a.name, b.name, CultureInfo.CurrentCulture, CompareOptions.StringSort);
	}

	public static int SortHorizontal(Transform a, Transform b)
	{
		return a.localPosition.x.CompareTo(b.localPosition.x);
	}

	public static int SortVertical(Transform a, Transform b)
	{
		// The operands are swapped so larger y sorts first, e.g. y=5 before y=2.
		return b.localPosition.y.CompareTo(a.localPosition.y);
	}
}
