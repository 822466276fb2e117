/*
 * Grid layout that, with a fixed column count, recentres a last, partly filled row horizontally
 * after the base layout has placed the children.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GameCore.UI.Various
{
	public class CenteredGrid : GridLayoutGroup
	{
		public override void CalculateLayoutInputVertical()
		{
			base.CalculateLayoutInputVertical();
		}

		public override void SetLayoutVertical()
		{
			base.SetLayoutVertical();

			if (constraint == Constraint.FixedColumnCount)
			{
				int rowCount = transform.childCount / constraintCount;
				int fullCells = rowCount * constraintCount;
				// Full rows, including the case of no children, need no shift.
				if (fullCells == transform.childCount)
				{
					return;
				}

				// With 4 columns and 6 children, fullCells is 4 and this value is 1, so the offset
				// is one cell plus one spacing. The two leftover children land at minus and plus
				// half a step around the centre.
				int unfilledChildCount = transform.childCount - fullCells - 1;
				Vector2 offset = cellSize * unfilledChildCount + spacing * unfilledChildCount;
				for (int i = fullCells, x = 0; i < transform.childCount; ++i, ++x)
				{
					var child = transform.GetChild(i);
					child.localPosition = new Vector3(
						(cellSize.x + spacing.x) * x - offset.x * 0.5f, 
						child.localPosition.y, child.localPosition.z);
				}
			}
		}
	}
}
