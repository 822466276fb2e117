/*
 * Advances the park simulation by the time since its last update, capped at one day and measured
 * in server time through the user's client-server time difference. Execution turns that gap into
 * the gain and decay values stored on the park state and refills material suppliers whose respawn
 * timers ran out, recording each refill per template. The transfer data sends the gap, those
 * respawns and the clock values; a response with data is parsed and published as a backend
 * simulation message.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.WebServices.DataTransfer;
using Galsania.Quatatia.WebServices.DataTransfer;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Park.Simulation;
using GalsaNia.Quatatia.Modules.Extension;
using GalsaNia.Core.Service;
using System;
using System.Linq;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Services;
using static GalsaNia.Core.WebServices.RemoteServices;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Park.Commands
{
	public class UpdateParkSimulationCommand : AbstractCommand
	{
		const int WORKTICKS = 1;

		private ParkState _parkState;
		private int _absentSeconds;

		private int _visitFriendTime;
		/// <summary>
		/// Maps a template id to the ids of suppliers refilled during execution;
		/// TryRespawnMaterialSupplier fills it and it is sent as "respawns".
		/// </summary>
		private Dictionary<string, List<MongoId>>  _respawns;

		public UpdateParkSimulationCommand(ParkState parkState) 
		{
			_parkState = parkState;
            _respawns = new Dictionary<string, List<MongoId>>();
			_batchType = BatchType.Instant;
		}
		
		public override string CommandName
		{
			get { return "updateParkSimulation"; }
		}

		protected override void ExecuteCommand() 
		{
            UnityEngine.Debug.Log("STARTED Executing UpdarkParkSimulationCommand");

            var userManager = ServiceLocator.Instance.GetService<GalsaNia.Quatatia.User.IUserManager>();
            TimeSpan timeSpan = userManager.ClientServerTimeDiff;

            // Example: a last update 300 s ago in server time gives 300, and a gap of two days is
            // capped at 86400.
            _absentSeconds = Math.Min((int) DateTime.UtcNow.Subtract(timeSpan).Subtract(_parkState.LastSimUpdate).TotalSeconds, 24 * 60 * 60);

            // The timestamp moves forward before the early return below, so a gap under 50 seconds
            // is dropped rather than carried into the next run, and ParkStateData and supplier
            // timers stay unchanged.
            _parkState.LastSimUpdate = DateTime.UtcNow.Subtract(timeSpan);

            float energyGain = 0;
			float foodSpoilage = 0;
			float animalReviveDecay = 0;
			float animalHungerDecay = 0;
			uint employeeReviveDecay = 0;
			uint babyDecay = 0;

            // With WORKTICKS at 1 the condition holds only for negative values, so any tick of 0
            // or more becomes 0.
            _parkState.LastSimTick = _parkState.LastSimTick + 1 < WORKTICKS ? _parkState.LastSimTick + 1 : 0;

            if (_absentSeconds < 50)
            {
                return;
            }

			if (_absentSeconds > 120) 
			{
                _parkState.LastSimTick = 0;

				// Only whole minutes count: 300 s gives 5 and 179 s gives 2.
				float offlineMinutes = (int)Math.Floor((float) _absentSeconds / 60);

				energyGain = Const.Get("energy_gain_per_minute") * offlineMinutes;
				foodSpoilage = _absentSeconds;
				animalReviveDecay = offlineMinutes;
				animalHungerDecay = offlineMinutes;
				employeeReviveDecay = (uint) _absentSeconds;
				babyDecay = (uint) _absentSeconds;

                UpdateMaterialSupplier(_absentSeconds);
            }
			else
			{
				// For gaps of 50 to 120 seconds the values for exactly one minute are used, so 90
				// s counts as 60 s of spoilage and one minute of decay.
				energyGain = Const.Get("energy_gain_per_minute");
				foodSpoilage = 60;
				animalReviveDecay = 1;
				animalHungerDecay = 1;
				employeeReviveDecay = 60;
				babyDecay = 60;

                UpdateMaterialSupplier(_absentSeconds);
            }

			ParkStateData data = new ParkStateData()
			{
				energy_gain = energyGain, 
                food_spoilage = foodSpoilage, 
                animal_revive_decay = animalReviveDecay, 
                animal_hunger_decay = animalHungerDecay, 
                employee_age_gain = employeeReviveDecay, 
                baby_decay = babyDecay
			};
			_parkState.ParkStateData = data;

            

            UnityEngine.Debug.Log("FINISHED Executing UpdateParkSimulationCommand");
        }
        

        /// <summary>
        /// Each supplier template with a respawn timer either counts down by the absent seconds or,
        /// once the timer has run out and respawn info exists, gets empty suppliers refilled.
        /// Example: absent 500, remaining 100, charge time 150, limit 5 and 4 suppliers with
        /// quarries left give 1 + 400/150 = 3 charges, capped to 5 − 4 = 1 refill, and the timer
        /// restarts at 150 − 400 % 150 = 50.
        /// </summary>
        private void UpdateMaterialSupplier(int absent)
        {
            IExtensionManager extensionManager = ServiceLocator.Instance.GetService<IExtensionManager>();

            List<GalsaNia.Quatatia.Park.MaterialSupplier.VOMaterialSupplierRespawnInfo> infosForUser = extensionManager.GetMaterialSupplierRespawnInfosForUser().ToList();

            foreach (var remaining in _instanceManager.Own.ParkManager.ParkData.MaterialSupplierRespawnRemainings)
            {
                var info = infosForUser.FirstOrDefault(i => i.MaterialSupplierId == remaining.Key);

                if (absent >= remaining.Value.Remaining && info != null)
                {
                    // Suppliers of this template that still have quarries count against the limit.
                    int currentNrOfMaterialSuppliers = _instanceManager.Own.EntityManager.GetEntitiesOfType(GameEntityTypeStone.MATERIAL_SUPPLIER).Count(e => e.GetModule<GalsaNia.Quatatia.Park.MaterialSupplier.MaterialSupplierDataProvider>().Template.id == info.MaterialSupplierId && e.GetModule<GalsaNia.Quatatia.Park.MaterialSupplier.MaterialSupplierDataProvider>().QuarriesLeft > 0);

                    int added = Math.Max(0, Math.Min(1 + ((absent - remaining.Value.Remaining) / info.ChargeTime), info.Limit - currentNrOfMaterialSuppliers));

                    remaining.Value.Remaining = info.ChargeTime - (absent - remaining.Value.Remaining) % info.ChargeTime;

                    if (added <= 0)
                        continue;

                    // The candidates are suppliers of this template with no quarries left, and the
                    // list shrinks as each one is refilled, so the loop may stop before reaching
                    // added.
                    List<GameEntity> empty = _instanceManager.Own.EntityManager.GetEntitiesOfType(GameEntityTypeStone.MATERIAL_SUPPLIER).Where(e => e.GetModule<GalsaNia.Quatatia.Park.MaterialSupplier.MaterialSupplierDataProvider>().Template.id == info.MaterialSupplierId && e.GetModule<GalsaNia.Quatatia.Park.MaterialSupplier.MaterialSupplierDataProvider>().QuarriesLeft == 0).ToList();
                    for (int i = 0; i < added; i++)
                    {
                        if (!TryRespawnMaterialSupplier(info.MaterialSupplierId, info.Limit, empty))
                            break;
                    }
                }
                else
                {
                    // This branch also runs when no respawn info matches the key, and then the
                    // timer can drop to zero or below.
                    remaining.Value.Remaining -= absent;
                }
            }
        }

        /// <summary>
        /// Picks a random empty supplier, preferring ones that are not hidden, refills its quarries
        /// to the template amount and records its id; returns false when the list is empty.
        /// </summary>
        private bool TryRespawnMaterialSupplier(string templateId, int limit, List<GameEntity> empty)
        {
            if (empty.Count() > 0)
            {
                GameEntity material;

                var masBeWithoutFriends = empty.Where(e=>!e.GetModule<GalsaNia.Quatatia.Park.MaterialSupplier.MaterialSupplierDataProvider>().IsHidden).ToList();

                if (masBeWithoutFriends.Count()>0)
                {
                    material = masBeWithoutFriends[UnityEngine.Random.Range(0, masBeWithoutFriends.Count())];
                }
                else
                {
                    material = empty[UnityEngine.Random.Range(0, empty.Count())];
                }

                GalsaNia.Quatatia.Park.MaterialSupplier.MaterialSupplierDataProvider mod = material.GetModule<GalsaNia.Quatatia.Park.MaterialSupplier.MaterialSupplierDataProvider>();
                mod.QuarriesLeft = mod.Template.QuarryAmount;


                if (!_respawns.ContainsKey(templateId))
                {
                    _respawns.Add(templateId, new List<MongoId>());
                }
                _respawns[templateId].Add(mod.Id);

                empty.Remove(material);

                return true;
            }
            return false;
        }

        

        public override void ActionDone(ExecutionBatchResult result) 
		{
			base.ActionDone(result);

			if (result.data != null)
			{
				ParkSimulationResponse response = new ParkSimulationResponse();
				Converter.PopulateObject(response, result.data.ToString(Formatting.None));

                _messageBus.Publish(new Simulation.ParkBackendSimulationMessage(this, response));
			}
		}

		/// <summary>
		/// Reads fields that ExecuteCommand fills; before it runs they hold 0 and an empty map.
		/// </summary>
		protected override void AddTransferData(Dictionary<string,object> data) 
		{
			data.Add("absent_seconds", _absentSeconds);
            data.Add("respawns", _respawns);
            // client_time is raw client UTC, while time_diff carries the offset that
            // ExecuteCommand used to convert it to server time.
            data.Add("client_time", DateTime.UtcNow);

            var userManager = ServiceLocator.Instance.GetService<GalsaNia.Quatatia.User.IUserManager>();

            data.Add("time_diff", userManager.ClientServerTimeDiff);
		}
	}
}
