/*
 * A paid request that finishes a decoration's charge timer at once. The price is passed in by the
 * caller; DecorationIngameInfo builds it from the buy option named by BUY_OPTION. When executed,
 * the request sets the next charge time to now, runs the decoration's sparkle check and closes the
 * decoration info popup. The server learns which decoration is meant through instance_id, which is
 * appended after the base payment data.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Construction;
using GalsaNia.Quatatia.Modules.Decoration.Scripts;
using GalsaNia.Quatatia.Modules.Info;
using GalsaNia.Quatatia.Modules.Info.Scripts;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Requests;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.ValueObjects;

namespace GalsaNia.Quatatia.Modules.Decoration.Payment
{
    public class FinishDecoRewardRequest : BasePaymentRequest<FinishDecoRewardRequest>
    {
        /// <summary>
        /// The key passed to IPaymentManager.GetBuyOption to get the base price that
        /// GetAcceleratePrice multiplies by the hours left.
        /// </summary>
        public const string BUY_OPTION = "finish_deco_reward_base";
        private DecorationDataProvider _deco;

        public FinishDecoRewardRequest(IPrice price, DecorationDataProvider deco)
            : base(price, 1)
        {
            _deco = deco;
        }

        protected override void OnValidatePriceSuccess()
        {
            base.OnValidatePriceSuccess();
        }

        protected override void ExecuteCommand()
        {
            base.ExecuteCommand();

            _deco.Data.next_charge_time = EpochTime.NOW();
            _deco.CheckSparkle();

            // closes the info popup
            _messageBus.Publish(
                new HideIngameInfoMessage(this, typeof(DecorationIngameInfo), _deco.Owner, true));
        }

        protected override void AddTransferData(Dictionary<string, object> data)
        {
            base.AddTransferData(data);
            data.Add("instance_id", _deco.Id);
        }

        public override string CommandName
        {
            get { return "finishDecoReward"; }
        }
    }
}
