/*
 * Bus message that carries a sender and three groups of entities to mark with highlight arrows:
 * good, medium and bad. It also carries an optional offset, a lifetime and a flag for moving
 * entities. The entity groups are read-only after construction, while Offset, LifeTime and
 * MovingEntities have public setters.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using System.Collections.Generic;
using UnityEngine;

public class ShowEntityHighlightArrowsMessage : IMessage
{
    public ShowEntityHighlightArrowsMessage(object sender, IEnumerable<GameEntity> goodEntities, IEnumerable<GameEntity> medEntities, IEnumerable<GameEntity> badEntities, bool movingEntities = false, float lifeTime = 0f)
    {
        _sender = sender;
        _goodEntities = goodEntities;
        _medEntities = medEntities;
        _badEntities = badEntities;
        MovingEntities = movingEntities;
        LifeTime = lifeTime;
    }

    /// <summary>
    /// Chains to the first constructor with lifetime 0f and then assigns Offset and LifeTime
    /// itself. The result matches the first constructor with the given lifetime, plus the offset.
    /// </summary>
    public ShowEntityHighlightArrowsMessage(object sender, IEnumerable<GameEntity> goodEntities, IEnumerable<GameEntity> medEntities, IEnumerable<GameEntity> badEntities, Vector3 offset, bool movingEntities = false, float lifeTime = 0f)
        : this(sender, goodEntities, medEntities, badEntities, movingEntities, 0f)
    {
        Offset = offset;
        LifeTime = lifeTime;
    }

    /// <summary>
    /// Uses empty arrays instead of null. The other constructors store whatever they receive, so a
    /// message built with those can hold null groups; AccountModifyManager passes null for the
    /// medium and bad groups. Here Offset stays at the zero vector, LifeTime at 0 and
    /// MovingEntities at false.
    /// </summary>
    public ShowEntityHighlightArrowsMessage(object sender)
    {
        _sender = sender;
        _goodEntities = new GameEntity[0];
        _medEntities = new GameEntity[0];
        _badEntities = new GameEntity[0];
    }

    public Vector3 Offset
    {
        get;
        set;
    }

    public float LifeTime
    {
        get;
        set;
    }
    

    public object Sender
    {
        get { return _sender; }
    }

    public IEnumerable<GameEntity> GoodEntities
    {
        get { return _goodEntities; }
    }

    public IEnumerable<GameEntity> MedEntities
    {
        get { return _medEntities; }
    }

    public IEnumerable<GameEntity> BadEntities
    {
        get { return _badEntities; }
    }

    public bool MovingEntities
    {
        get; set; }

    private readonly object _sender;
    private readonly IEnumerable<GameEntity> _goodEntities;
    private readonly IEnumerable<GameEntity> _medEntities;
    private readonly IEnumerable<GameEntity> _badEntities;
}
