/*
 * Counts seeds added to fields: each SeedAddedToFieldMessage raises Progress when the seed's
 * product id equals the "product" parameter, or for any seed when that parameter is "any".
 */
using GalsaNia.Core.Messages;
using GalsaNia.Core.Resources;
using GalsaNia.Quatatia.Modules.Agriculture.Messages;

namespace GalsaNia.Quatatia.Modules.Tutorial.Conditions
{
	public class AddSeedCondition : TutorialCondition
	{
		private string _productId;

		public AddSeedCondition(int id, IMessageBus bus)
			: base(id, bus, 1)
		{ }

		public override void InitParam(IGraphSerializer param)
		{
			// Only a parameter named "product" sets the id; others are ignored.
			if (param.GetAttribute("name", string.Empty) == "product")
			{
				_productId = param.GetAttribute("value", string.Empty);
			}
		}

		protected override void Init()
		{
			Subscribed(_bus.Subscribe<SeedAddedToFieldMessage>(OnContextMenuOpened));
		}

		protected override void Deinit()
		{}

		private void OnContextMenuOpened(SeedAddedToFieldMessage msg)
		{
			if (_productId == "any" || msg.Field.CurrentSeed.ProductTemplate.Id == _productId)
			{
				Progress++;
			}
		}
	}
}
