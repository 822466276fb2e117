/*
 * Keeps a list of named render states for one entity's mesh and tracks which one is current.
 * Setting State to a new known name switches the current entry and publishes an
 * EntityStateChangedMessage; setting the current name again replays its visual state and animation
 * through the owner's AnimationModule. Refresh moves the prefab instance so it sits over the
 * top-left cell the owner occupies.
 */
using System.Linq;
using UnityEngine;
using System.Collections.Generic;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Entities.Modules;
using GalsaNia.Quatatia.Modules.Agents;


/// <summary>
/// One named state: the visual state, next state and animation strings passed to the
/// AnimationModule when the state is replayed.
/// </summary>
public class MeshRenderInfo
{
	public string RenderState;
	public string VisualState;
	public string Animation;
	public string NextState;
	public string Effect;
    public string WorkerActivity;
	public bool Interruptable;
}

public class MeshRenderModule : IRenderModule
{
	private MeshRenderInfo _currentState;
	private List<MeshRenderInfo> _states;
    private Vector3 _gridOffset;
	private IMessageBus _messageBus;
	
    public MeshRenderModule(IMessageBus messageBus)
	{
		_states = new List<MeshRenderInfo>();
		_gridOffset = new Vector3(0.5f, 0, -0.5f);
		_messageBus = messageBus;
	}

	public string SpriteName { get; set; }
	public string Layer { get; set; }
	public GameEntity Owner { get; set; }
	public GameObject PrefabInstance { get; set; }

	/// <summary>
	/// Names not added through AddStateInfo are ignored, so the current state stays as it was. The
	/// replay branch reads Owner, so Owner must be set first.
	/// </summary>
	public string State
	{
		get { return _currentState == null ? null : _currentState.RenderState; }
		set {
			if (HasState(value))
			{
				if (_currentState == null || _currentState.RenderState != value)
				{
					// If several entries share a name, the first one added is used.
					_currentState = _states.FirstOrDefault(each => each.RenderState == value);

					_messageBus.Publish(new EntityStateChangedMessage(this, Owner));
				}
				else if (Owner.HasModule<AnimationModule>())
				{
					if (_currentState.RenderState != null)
					{
						Owner.GetModule<AnimationModule>().SetVisualState(_currentState.VisualState, _currentState.NextState, true);
					}

					if (_currentState.Animation != null)
					{
						Owner.GetModule<AnimationModule>().PlayAnimation(_currentState.Animation, null, true);
					}
				}
			}
		}
	}

	/// <summary>
	/// Compares with ==, so a null name matches an entry whose RenderState is null.
	/// </summary>
	public bool HasState(string state)
	{
		foreach (var renderStateInfo in _states)
		{
			if (renderStateInfo.RenderState == state)
			{
				return true;
			}
		}

		return false;
	}

	public void AddStateInfo(MeshRenderInfo stateInfo)
	{
		_states.Add(stateInfo);
	}

    /// <summary>
    /// Returns the first entry with that name, or null if there is none.
    /// </summary>
    public MeshRenderInfo GetStateInfo(string state)
    {
        foreach (var renderStateInfo in _states)
        {
            if (renderStateInfo.RenderState == state)
            {
                return renderStateInfo;
            }
        }
        return null;
    }

    internal void Refresh()
    {
        UpdatePosition();
    }

    /// <summary>
    /// The cell's Y goes to negative Z, then the offset is added. For example, cell (3, 2) gives
    /// (3, 0, -2) + (0.5, 0, -0.5) = (3.5, 0, -2.5).
    /// </summary>
    private void UpdatePosition()
    {
        var currentPosition = PrefabInstance.transform.position;
        var cell = Owner.Spatial.OccupiedCells.GetTopLeftCell();
        var nextPosition = new Vector3(cell.X, 0, -cell.Y) + _gridOffset;
        // The transform is only written when the position actually differs.
        if (!currentPosition.Equals(nextPosition))
        {
            PrefabInstance.transform.position = nextPosition;
        }
    }
}
