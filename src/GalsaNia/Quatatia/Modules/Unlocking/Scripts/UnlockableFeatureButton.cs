/*
 * Keeps a GameObject hidden until the feature with its Id is unlocked. If the unlock manager is
 * already initialized in Awake, the state is read at once. Otherwise the script waits for
 * UnlockedObjectsReceivedMessage. While locked, it listens for UnlockedObjectMessage and drops
 * that subscription once its own id arrives. OnDestroy disposes both subscriptions.
 */
namespace GalsaNia.Quatatia.Modules.Unlocking.Scripts
{
	using UnityEngine;
	using GalsaNia.Core.Messages;
	using GalsaNia.Core.Service;
	using GalsaNia.Quatatia.Modules.Mongo;

	public class UnlockableFeatureButton : MonoBehaviour
	{
		public string Id;

		private MessageSubscriptionToken _token;

		private MessageSubscriptionToken _receivedToken;

		/// <summary>
		/// Starts true so the object stays visible until a locked state has actually been read.
		/// </summary>
		private bool _unlocked = true;

		void Awake()
		{
			var service = ServiceLocator.Instance.GetService<IUnlockManager>();
			if (service.IsInitialized)
			{
				_unlocked = service.IsObjectUnlocked(Id);
				if (!_unlocked)
				{
					_token = ServiceLocator.Instance.GetService<IMessageBus>().Subscribe<UnlockedObjectMessage>(OnObjectUnlocked);
				}
			}
			else
			{
				IMessageBus bus = ServiceLocator.Instance.GetService<IMessageBus>();
				// This subscription keeps its token, so OnDestroy disposes it.
				_receivedToken = bus.Subscribe<UnlockedObjectsReceivedMessage>(OnUnlockedObjectsReceived);
			}
		}

		/// <summary>
		/// Awake runs before OnEnable, so a locked state found in Awake hides the object on its
		/// first enable, and again each time it is re-enabled while locked.
		/// </summary>
		void OnEnable()
		{
			if (!_unlocked)
			{
				gameObject.SetActive(false);
			}
		}

		void OnDestroy()
		{
			if (_token != null)
			{
				_token.Dispose();
				_token = null;
			}
			if (_receivedToken != null)
			{
				_receivedToken.Dispose();
				_receivedToken = null;
			}
		}

		private void OnUnlockedObjectsReceived(UnlockedObjectsReceivedMessage msg)
		{
			_unlocked = ServiceLocator.Instance.GetService<IUnlockManager>().IsObjectUnlocked(Id);
			gameObject.SetActiveWithCheck(_unlocked);

			// The token check prevents a second subscription if the bulk message arrives more than
			// once.
			if (!_unlocked && _token == null)
			{
				_token = ServiceLocator.Instance.GetService<IMessageBus>().Subscribe<UnlockedObjectMessage>(OnObjectUnlocked);
			}
		}

		private void OnObjectUnlocked(UnlockedObjectMessage msg)
		{
			// This handler runs only while locked. A message for another id keeps the object
			// hidden and leaves the subscription in place.
			_unlocked = msg.UnlockedObjectId.Value == Id;
			if (gameObject != null)
			{
				gameObject.SetActiveWithCheck(_unlocked);
			}

			if (_unlocked)
			{
				_token.Dispose();
				_token = null;
			}
		}
	}
}
