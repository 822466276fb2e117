/*
 * Keeps the set of unlocked object ids. The whole set is replaced from user data when
 * UserDataReceivedMessage arrives, and UnlockedObjectsReceivedMessage is then published. Single
 * ids are added by UnlockObject or by UnlockObject rewards, each publishing UnlockedObjectMessage.
 */
namespace GalsaNia.Quatatia.Modules.Unlocking
{
	using GalsaNia.Quatatia.Modules.Mongo;
	using System;
	using System.Collections.Generic;
	using UnityEngine;
	using GalsaNia.Core.Messages;
	using GalsaNia.Quatatia.Modules.Rewards;
	using GalsaNia.Quatatia.User.Messages;
	using GalsaNia.Core.Application;

	public class UnlockManager : InitializableService, IUnlockManager
	{
		public override int PriorityNum
		{
			get { return 9; }
		}

		private HashSet<MongoId> _unlockedList;

		public UnlockManager(IMessageBus bus, IRewardManager rewards) : base(bus)
		{
			bus.Subscribe<UserDataReceivedMessage>(OnUserReceived);
			// Reward unlocks add the id from the "object_id" entry without checking for it first,
			// so a repeated reward publishes the message again.
			rewards.AddRewardHandler(RewardType.UnlockObject, (rewardParams) =>
			{
                _unlockedList.Add(rewardParams["object_id"]);
                _bus.Publish(new UnlockedObjectMessage(this, rewardParams["object_id"]));
            });
			_unlockedList = new HashSet<MongoId>();
		}

		protected override void InitializeSelf()
		{
			IsInitializedSelf = true;
		}

		protected override void DeInitializeSelf()
		{
			if (_unlockedList != null)
			{
				_unlockedList.Clear();
			}
		}

		public bool IsObjectUnlocked(MongoId identifier)
		{
			return (_unlockedList != null && _unlockedList.Contains(identifier));
		}

		/// <summary>
		/// Publishes only when the id is new, so calling this twice with the same id announces it
		/// once.
		/// </summary>
		public void UnlockObject(string id)
	    {
			if (!_unlockedList.Contains(id))
			{
                _unlockedList.Add(id);
                _bus.Publish(new UnlockedObjectMessage(this, id));
            }
		}

		private void OnUserReceived(UserDataReceivedMessage message)
		{
			// A null set from user data becomes an empty set, so later Contains and Add calls
			// still work.
			_unlockedList = message.UserData.UnlockedObjects ?? new HashSet<MongoId>();
			_bus.Publish(new UnlockedObjectsReceivedMessage(this));
		}

		bool IUnlockManager.IsInitialized
		{
			get
			{
				return IsInitialized;
			}
		}
	}
}
