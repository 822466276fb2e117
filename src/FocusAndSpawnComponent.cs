using GalsaNia.Core.Game;
using UnityEngine;

/// <summary>
///     Represents a combination of <see cref="FocusPosition" /> and <see cref="SpawnPosition" />.
/// </summary>
public class FocusAndSpawnComponent : MonoBehaviour
{
    /// <summary>
    ///     The focus position.
    /// </summary>
    public Transform FocusPosition;

    /// <summary>
    ///     The spawn position.
    /// </summary>
    public Transform SpawnPosition;

    /// <summary>
    ///     <para>The spawn size.</para>
    ///     <para>This describes the amount of cells around the <see cref="FocusCell" />.</para>
    /// </summary>
    public int SpawnSize = 3;

    /// <summary>
    ///     Gets the <see cref="Cell" /> of the <see cref="FocusPosition" />.
    /// </summary>
    public Cell FocusCell
    {
        // Converts world position to a cell: X is rounded, Z is rounded and negated, e.g. (2.6, 0,
        // 4.4) gives cell (3, -4). Falls back to this object's position when no focus transform is
        // set.
        get
        {
            if (FocusPosition != null)
            {
                return Cell.GetCell(
                    Mathf.RoundToInt(FocusPosition.position.x),
                    -Mathf.RoundToInt(FocusPosition.position.z),
                    0);
            }

            return Cell.GetCell(
                Mathf.RoundToInt(transform.position.x),
                -Mathf.RoundToInt(transform.position.z),
                0);
        }
    }

    /// <summary>
    ///     Gets the <see cref="Cell" /> of the <see cref="SpawnPosition" />.
    /// </summary>
    public Cell SpawnCell
    {
        // Same conversion as FocusCell, using the spawn transform or this object's position.
        get
        {
            if (SpawnPosition != null)
            {
                return Cell.GetCell(
                    Mathf.RoundToInt(SpawnPosition.position.x),
                    -Mathf.RoundToInt(SpawnPosition.position.z),
                    0);
            }

            return Cell.GetCell(
                Mathf.RoundToInt(transform.position.x),
                -Mathf.RoundToInt(transform.position.z),
                0);
        }
    }
}
