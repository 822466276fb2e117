/*
 * Base for potions used on a park object. It stores the product, effect and target, sends
 * product_id, instance_id and target_type under the command name convertPotion, and offers a
 * helper that plays the potion particle effect over an entity. Its own ExecuteCommand does
 * nothing, so subclasses that call it still do all the work themselves.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Items.Products;

namespace GalsaNia.Quatatia.Modules.Items.Potions.Commands
{
    public class AbstractUsePotionCommand : Quatatia.Modules.Commands.AbstractCommand
    {
        protected IUserProduct _product;
        protected IPotionEffect _potionEffect;
        protected string _instanceId, _targetType;

        public AbstractUsePotionCommand(IUserProduct product, IPotionEffect potionEffect, string instanceId, string targetType)
        {
            _product = product;
            _potionEffect = potionEffect;
            _instanceId = instanceId;
            _targetType = targetType;
        }

        /// <summary>
        /// The potion effect is kept for subclasses but is not part of the transfer data.
        /// </summary>
        protected override void AddTransferData(Dictionary<string, object> data)
        {
            data.Add("product_id", _product.ProductId);
            data.Add("instance_id", _instanceId);
            data.Add("target_type", _targetType);
        }

        protected override void ExecuteCommand()
        {
        }

        public override string CommandName
        {
            get { return "convertPotion"; }
        }

        public void PlayPotionParticleEffect(Core.Game.Entities.GameEntity entity)
        {
            float x, z;
            // Barycenter of the cells the entity occupies, as grid x and z; e.g. (3, 4) gives an
            // effect position of (3, -0.5, -4.5) after the z flip and the offset below.
            entity.Spatial.OccupiedCells.CalcBarycenter(out x, out z);

            UnityEngine.Vector3 position = new UnityEngine.Vector3(x, 0, -z);
            position += new UnityEngine.Vector3(0, -0.5f, -0.5f);
            // The particle effect is created with a size of 5 by 1 by 5.
            UnityEngine.Vector3 size = new UnityEngine.Vector3(5, 1, 5);

            Effects.ParticleVisualEffect jumpEffect = new Effects.ParticleVisualEffect(position, size, "PotionsEffect");

            Core.Service.ServiceLocator.Instance.GetService<Core.Messages.IMessageBus>().Publish(new Effects.Messages.EffectMessage(this, jumpEffect));
        }
    }
}
