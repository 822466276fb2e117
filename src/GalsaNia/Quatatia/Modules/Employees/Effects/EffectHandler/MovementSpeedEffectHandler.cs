/*
 * Changes an employee entity's default movement speed by a fraction of a fixed base speed while an
 * effect is active. Activation adds base times effect value to the agent controller, and
 * deactivation subtracts the same amount, so an activate/deactivate pair leaves the speed
 * unchanged. Initialisation simply activates.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Agents;

namespace GalsaNia.Quatatia.Modules.Employees.Effects.EffectHandler
{
	public class MovementSpeedEffectHandler : IEffectHandler
	{
		private float _defaultMovementSpeed;
		private GameEntity _entity;

		public MovementSpeedEffectHandler(float defaultMovementSpeed)
		{
			_defaultMovementSpeed = defaultMovementSpeed;
		}

		public void InitializeEffect(IEmployee employee, IEmployeeEffect effect)
		{
			ActivateEffect(employee, effect);
		}

		public void ActivateEffect(IEmployee employee, IEmployeeEffect effect)
		{
			EnsureEntity(employee);

			if(_entity != null && _entity.HasModule<AgentModule>() && _entity.GetModule<AgentModule>().Controller != null)
			{
				// Example: a base of 2 with an effect value of 0.25 adds 0.5 to the current speed.
				_entity.GetModule<AgentModule>().Controller.DefaultMovementSpeed += (_defaultMovementSpeed * effect.Value);
			}
		}

		public void DeactivateEffect(IEmployee employee, IEmployeeEffect effect)
		{
			EnsureEntity(employee);

			if (_entity != null && _entity.HasModule<AgentModule>() && _entity.GetModule<AgentModule>().Controller != null)
			{
				_entity.GetModule<AgentModule>().Controller.DefaultMovementSpeed -= (_defaultMovementSpeed * effect.Value);
			}
		}

		/// <summary>
		/// Looks up the entity once and caches it, so later calls reuse the cached entity.
		/// </summary>
		private void EnsureEntity(IEmployee employee)
		{
			if(_entity == null)
			{
				_entity = ServiceLocator.Instance.GetService<IEmployeeManager>().GetEmployeeEntity(employee);
			}
		}
	}
}
