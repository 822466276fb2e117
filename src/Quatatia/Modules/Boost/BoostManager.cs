/*
 * Keeps per-working-place multiplier factors for the user. Each UserDataReceivedMessage replaces
 * the list, and Boost rewards lower a factor through SetBoost. GetBoostForWorkingPlace returns the
 * stored factor, or 1 when none exists. Both lookup and reward handling need user data to have
 * arrived first, because that is the only place the list is assigned.
 */
using GalsaNia.Core.Application;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Rewards;
using GalsaNia.Quatatia.Modules.Statistics;
using GalsaNia.Quatatia.User.Messages;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Quatatia.Modules.Employees;

namespace Quatatia.Modules.Boost
{
	public class BoostManager : InitializableService, IBoostManager
	{		
		private List<VOBoost> _boosts;

		public BoostManager (IMessageBus messageBus, IRewardManager rewards, IStatistics statistic) : base (messageBus)
		{
			_bus.Subscribe<UserDataReceivedMessage> (OnUserDataReceived);

			rewards.AddRewardHandler (RewardType.Boost, delegate(System.Collections.Generic.Dictionary<string, string> rewardParams) {
				// The factor is parsed with the invariant culture, so "0.2" reads the same in
				// every locale.
				SetBoost ((WorkingPlaceType)rewardParams ["boost_type"], float.Parse (rewardParams ["factor"], System.Globalization.CultureInfo.InvariantCulture));
			});		
		}

		public override int PriorityNum {
			get {
				return 3;
			}
		}

		public override InitPriority Priority {
			get {
				return InitPriority.Normal;
			}
		}

		protected override void InitializeSelf ()
		{
			if (IsInitialized) {
				return;
			}

			// Nothing needs loading here because the data arrives by message.
			IsInitializedSelf = true;
		}

		private void OnUserDataReceived (UserDataReceivedMessage msg)
		{	
			_boosts = msg.UserData.Boosts;

			if (_boosts == null) {
				_boosts = new List<VOBoost> ();
			}
		}

		public float GetBoostForWorkingPlace (WorkingPlaceType workingPlaceType)
		{
			VOBoost boost = _boosts.FirstOrDefault (b => b.Type == workingPlaceType);
			if (boost != null) {
				return boost.Factor;
			}

			return 1;
		}

		private void SetBoost (WorkingPlaceType type, float amount)
		{
			VOBoost boost = _boosts.FirstOrDefault (b => b.Type == type);
			if (boost == null) {
				VOBoost newBoost = new VOBoost () { Type = type, Factor = 1 };
				_boosts.Add (newBoost);
				boost = newBoost;
			}

			if (amount < 1) {
				// The amount is a reduction fraction. Example: a factor of 1 with amount 0.2
				// becomes 0.8, and a second 0.2 makes it 0.64. An amount of 1 or more leaves the
				// factor unchanged, though a missing entry is still added with factor 1.
				boost.Factor *= 1 - amount;
			}

		}

		protected override void DeInitializeSelf ()
		{
		}

	}

	/// <summary>
	/// One stored factor for a working place type, mapped to the JSON keys boost_type and factor.
	/// </summary>
	[JsonObject]
	[Serializable]
	public class VOBoost
	{
		public VOBoost ()
		{
		}

		[JsonProperty("boost_type")]
		public WorkingPlaceType Type { get; set; }
		[JsonProperty ("factor")]
		public float Factor { get; set; }
	}
}
