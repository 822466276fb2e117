/*
 * Checks current food against a configured amount, using the operator given by the operand
 * parameter. Init subscribes to food changes and checks the food manager's current value right
 * away. Each later FoodChangedMessage checks the new value.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Core.Resources;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Items.Food;
using GalsaNia.Quatatia.Modules.Items.Food.Messages;

namespace GalsaNia.Quatatia.Modules.Tutorial.Conditions
{
    public class HaveFoodCondition : TutorialCondition
    {
        private int _amount;
        private string _operand;

        public HaveFoodCondition(int id, IMessageBus bus) : base(id, bus, 1) { }

        public override void InitParam(IGraphSerializer param)
        {
            if (param.GetAttribute("name", string.Empty) == "amount")
            {
                // int.Parse throws if the amount value is not an integer.
                _amount = int.Parse(param.GetAttribute("value", string.Empty));
            }
            if (param.GetAttribute("name", string.Empty) == "operand")
            {
                _operand = param.GetAttribute("value", string.Empty);
            }
        }

        protected override void Init()
        {
            Subscribed(_bus.Subscribe<FoodChangedMessage>(OnFoodChanged));
            CheckFoodValue(ServiceLocator.Instance.GetService<IFoodManager>().CurrentFood);
        }
        
        protected override void Deinit()
        {
        }

        private void OnFoodChanged(FoodChangedMessage msg)
        {
            CheckFoodValue(msg.NewCurrentFoodValue);
        }

        private void CheckFoodValue(float value)
        {
            // Each passing check adds one, so several changes that pass count several times. With
            // operand ">=" and amount 50, a value of 50 passes. An operand other than the five
            // listed, or none at all, never adds progress.
            if (_operand == ">" && value > _amount)
            {
                Progress++;
            }
            else if (_operand == "<" && value < _amount)
            {
                Progress++;
            }
            else if (_operand == "<=" && value <= _amount)
            {
                Progress++;
            }
            else if (_operand == ">=" && value >= _amount)
            {
                Progress++;
            }
            else if (_operand == "==" && value == _amount)
            {
                Progress++;
            }
        }
    }
}
