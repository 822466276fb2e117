/*
 * Paid request for one extra friend slot. It is sent as extendMaxFriendSlots with only the base
 * transfer data. Executing it raises the local slot limit by one.
 */
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Requests;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Friends.Payment
{
    public class ExtendMaxFriendSlotsCommand : BasePaymentRequest<ExtendMaxFriendSlotsCommand>
    {
        public const string BUY_OPTION = "extend_max_friends";

        private IUserFriendsInfo _friendInfo;

        public ExtendMaxFriendSlotsCommand(IUserFriendsInfo friendInfo, IBasePrice price) : base(price, 1)
        {
            _friendInfo = friendInfo;
        }

        protected override void ExecuteCommand()
        {
            base.ExecuteCommand();
            // The local limit changes only after the base execution has run; for example, 20 slots
            // become 21.
            _friendInfo.MaxFriendSlots++;
        }

        protected override void AddTransferData(Dictionary<string, object> data)
        {
            base.AddTransferData(data);
        }

        public override string CommandName
        {
            get { return "extendMaxFriendSlots"; }
        }
    }
}
