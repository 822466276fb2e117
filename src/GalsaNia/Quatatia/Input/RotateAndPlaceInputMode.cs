/*
 * Adds rotation to the move mode. Rotate adds degrees to the spatial rotation, announces the
 * change and flips the entity, while cancel restores the rotation and flip state captured at
 * construction before running the base cancel.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Park.Messages;
using UnityEngine;

namespace GalsaNia.Quatatia.Input
{
	public class RotateAndPlaceInputMode : MoveEntityInputMode, IRotationInputMode
	{
		private GameObject _gameObject;
		private float _initialRotation;
		private bool _initialFlipped;

		public RotateAndPlaceInputMode(GameEntity entity, bool drag):base(entity, drag)
		{
			_gameObject = (entity.Renderer as MeshRenderModule).PrefabInstance;
			_initialRotation = _entity.Spatial.Rotation;
			_initialFlipped = _entity.Spatial.Flipped;
		}

		public void Rotate(float degree)
		{
			var x = _entity.Spatial.Rotation + degree;
			// The C# remainder keeps the sign, so 270 + 180 gives 90 while -90 stays -90.
			x %= 360;
			_entity.Spatial.Rotation = x;
			ServiceLocator.Instance.GetService<GalsaNia.Core.Messages.IMessageBus>().Publish(new EntityRotatedMessage(this, _entity));
			// Every rotation also toggles the flip and reruns the placement checks through Flip.
			Flip();
		}

		protected override void CommitInternal()
		{
			ServiceLocator.Instance.GetService<GalsaNia.Core.Messages.IMessageBus>().Publish(new EntityRotatedMessage(this, _entity));
			base.CommitInternal();
		}

		protected override void CancelInternal()
		{
			_entity.Spatial.Rotation = _initialRotation;
			ServiceLocator.Instance.GetService<GalsaNia.Core.Messages.IMessageBus>().Publish(new EntityRotatedMessage(this, _entity));
			if (_entity.Spatial.Flipped != _initialFlipped)
			{
				Flip();
			}
			base.CancelInternal();
		}
	}
}
