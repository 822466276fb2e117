/*
 * Base for energy-potion commands. It holds the user product and the number of potions used, and
 * adds both to the transfer data as product_id and amount under the command name usePotion.
 * Subclasses provide the execution.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Items.Products;

namespace GalsaNia.Quatatia.Modules.Items.Potions.Commands
{
    public abstract class AbstractUseEnergyPotionCommand : Quatatia.Modules.Commands.AbstractCommand
    {
        protected IUserProduct _product;
        protected int _amount = -1;

        public AbstractUseEnergyPotionCommand(IUserProduct product, int amount)
        {
            _amount = amount;
            _product = product;
        }

        protected override void AddTransferData(Dictionary<string, object> data)
        {
            data.Add("product_id", _product.ProductId);
            data.Add("amount", _amount);
        }

        public override string CommandName
        {
            get { return "usePotion"; }
        }
    }
}
