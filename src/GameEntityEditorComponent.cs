/*
 * Draws editor gizmos for a game entity while its object is selected: its occupied cells in
 * translucent white, then its definition's blocking cells in orange. Subject must be set first,
 * and missing spatial data, cells or definition end the drawing early.
 */
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Park;
using UnityEngine;

public class GameEntityEditorComponent : MonoBehaviour
{
  private GameEntity _subject;

  public GameEntity Subject { set { _subject = value; } }
  public Cell Position { get { return _subject.Spatial.Cell; } }

  public void OnDrawGizmosSelected()
  {
    if (null == _subject || null == _subject.Spatial) return;

    var occupiedCells = _subject.Spatial.OccupiedCells;
    if (null == occupiedCells) return;

    var color = new Color(1, 1, 1, 0.5f);
    foreach(var each in occupiedCells)
      each.DrawGizmo(color, false);

    var definition = _subject.GetModule<GameObjectDefinition>();
    if (null == definition) return;
    if (null == definition.blockingCells) return;

    // Blocking cells are stored relative to the entity and are shifted by its X and Y, truncated
    // to int.
    var blockingCells = definition.blockingCells.Translated((int)_subject.Spatial.X, (int)_subject.Spatial.Y, 0);
    color = new Color(1, 0.5f, 0, 1f);
    foreach(var each in blockingCells)
      each.DrawGizmo(color, false);
  }
}
