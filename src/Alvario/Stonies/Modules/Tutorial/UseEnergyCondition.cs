/*
 * Counts energy-use events as a tutorial condition and adds to Progress once a configured amount
 * is reached. InitParam stores the "amount" and "id" parameters. Init subscribes to
 * EnergyUsedMessage, and Deinit unsubscribes with the same token.
 */
namespace Alvario.Stonies.Modules.Tutorial
{
    using GalsaNia.Core.Messages;
    using GalsaNia.Core.Resources;

    using GalsaNia.Quatatia.Modules.Energy;
	using GalsaNia.Quatatia.Modules.Tutorial.Conditions;


    internal class UseEnergyCondition : TutorialCondition
    {
        private int _amount;
        private int _used;
        private string _id;
        private MessageSubscriptionToken _energyUsedToken;
        public UseEnergyCondition(int id, IMessageBus bus) : base(id, bus, 1) { }

        /// <summary>
        /// Each call handles one parameter node, read by its "name" attribute. int.Parse throws if
        /// the "amount" value is missing or not numeric. If no amount is ever given, it stays 0, so
        /// the first message already adds progress.
        /// </summary>
        public override void InitParam(IGraphSerializer param) {
            if (param.GetAttribute("name", string.Empty) == "amount") {
                _amount = int.Parse(param.GetAttribute("value", string.Empty));
            }
            if (param.GetAttribute("name", string.Empty) == "id") {
                _id = param.GetAttribute("value", string.Empty);
            }
        }

        protected override void Init() {
            _energyUsedToken = _bus.Subscribe<EnergyUsedMessage>(OnEnergyChanged);
        }

        /// <summary>
        /// Progress is added on every message from the threshold onward, not just once. Example:
        /// with amount 3, messages one and two add nothing, the third adds 1 and a fourth adds 1
        /// more.
        /// </summary>
        private void OnEnergyChanged(EnergyUsedMessage energyUsedMessage) {
            _used++;

            if (_used >= _amount) {
                Progress += 1;
            }
        }

        protected override void Deinit() {
            _bus.Unsubscribe<EnergyUsedMessage>(_energyUsedToken);
        }
    }
}
