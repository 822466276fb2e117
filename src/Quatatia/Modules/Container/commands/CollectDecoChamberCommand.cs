/*
 * Collects the random reward of a decoration kept in a deco storage chamber. When the command is
 * added, it counts the use, sets a longer next charge time and publishes
 * DecoRewardCollectedMessage. When the result arrives, it applies the server's next charge time
 * and rewards to the stored decoration and, if found, to its park entity. Rewards are shown at the
 * position of the decoration's view in the chamber UI.
 */
using System.Collections.Generic;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using static GalsaNia.Core.WebServices.RemoteServices;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Rewards.Commands;
using Newtonsoft.Json;
using UnityEngine;
using Quatatia.Modules.Container.ui;
using GalsaNia.Quatatia.Modules.Decoration;

namespace Quatatia.Modules.Container.commands
{
	public class CollectDecoChamberCommand : GrantRandomRewardCommand
	{
		private DecoStorageChamberModule _decoChamber;
		private VOChamberDeco _deco;
		private ChamberDecoViewModel _viewModel;

		public CollectDecoChamberCommand(DecoStorageChamberModule decoChamber, VOChamberDeco deco, ChamberDecoViewModel viewModel)
			: base(deco, decoChamber.Owner)
		{
			_decoChamber = decoChamber;
			_deco = deco;
			_viewModel = viewModel;
		}
        public override string CommandName
        {
            get { return "collectChamberDeco"; }
        }

        protected override void ExecuteCommand()
        {
        }

        protected override void AddTransferData(Dictionary<string, object> data)
        {
            // Replaces the base data rather than extending it; only the container and decoration
            // ids are sent.
            data.Add("container_instance_id", _decoChamber.Data.ContainerInstanceId);
            data.Add("decoration_instance_id", _deco.Id);
        }

        protected override void OnCommandAdded()
        {
            base.OnCommandAdded();
            // The use count is raised first, so the extra time below already includes this
            // collection.
            _deco.times_used++;
            // Each use adds a tenth of the base charge time. For example, a base of 3600 after the
            // second use gives 3600 / 100 * 10 * 2 = 720, so the charge time is 4320.
            var extraTime = (_deco.Template.ChargeTime / 100 * 10 * _deco.times_used);
            var chargeTime = _deco.Template.ChargeTime + extraTime;
            _deco.next_charge_time = EpochTime.FromDelta(chargeTime);
            ServiceLocator.Instance.GetService<IMessageBus>().Publish(new DecoRewardCollectedMessage(this));
        }

        public override void ActionDone(Galsania.Quatatia.WebServices.DataTransfer.ExecutionBatchResult result)
        {
            base.ActionDone(result);

            // The server response replaces the locally estimated next charge time from
            // OnCommandAdded.
            var response = new CollectDecorationRewardResponse();
            Converter.PopulateObject(response, result.data.ToString(Formatting.None), false);
            _deco.next_charge_time = response.NextChargeTime;
            var entity = ServiceLocator.Instance.GetService<IContainerManager>().DecoInPark(_deco);
            // The park entity is updated only when the container manager finds one for this
            // decoration.
            if (entity != null)
            {
                entity.Data.next_charge_time = response.NextChargeTime;
                entity.Data.next_rewards = response.NextRewards;
            }
        }

        protected override void ShowRewards(Vector3 uiPosition)
        {
            // Ignores the position it is given and uses the view model's RectTransform position
            // instead.
            uiPosition = (_viewModel.GetComponent<RectTransform>()).position;
            base.ShowRewards(uiPosition);
        }
    }
}
