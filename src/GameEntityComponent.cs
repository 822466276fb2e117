using GalsaNia.Core.Game.Entities;
using UnityEngine;

/// <summary>
///     Binds a <see cref="GameEntity" /> to a <see cref="GameObject" />.
/// </summary>
public class GameEntityComponent : MonoBehaviour
{
    /// <summary>
    ///     The <see cref="GameEntity" />.
    /// </summary>
    public GameEntity GameEntity { get; set; }
}
