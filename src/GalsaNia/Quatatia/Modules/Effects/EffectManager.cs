namespace GalsaNia.Quatatia.Modules.Effects
{
	using System;
	using System.Collections.Generic;
	using GalsaNia.Core.Messages;
	using GalsaNia.Quatatia.Modules.Effects.Interfaces;
	using GalsaNia.Quatatia.Modules.Effects.Messages;
	using GalsaNia.Quatatia.Modules.Notifications.Messages;
	using GalsaNia.Quatatia.Modules.Windows.Scripts;
	using GalsaNia.Quatatia.Park.Messages;
	using UnityEngine;

	/// <summary>
	/// EffectManager
	/// A small manager class which processes all actions and effects.
	/// Needed because at the moment after loading there are instant things/effects that are meant to be played after
	/// start-up animations. This manager gives the chance of playing these things later on.
	/// </summary>
	public class EffectManager : ViewModelBehavior
	{

		/// <summary>
		/// List of effects waiting to start
		/// </summary>
		private Queue<IEffect> _effects = new Queue<IEffect>();

		/// <summary>
		/// RootCanvasRect is not read anywhere in this class.
		/// </summary>
		public RectTransform RootCanvasRect;

		public Transform OverlayParent;

		private PopupManager _popupManager;

		private bool _visible = false;

		/// <summary>
		/// The message is published only on a real change, so repeated sets of the same value stay
		/// silent.
		/// </summary>
		private bool Visible
		{
			get
			{
				return _visible;
			}
			set
			{
				if (_visible != value)
				{
					_visible = value;
					_bus.Publish(new ToggleEffectsMessage(this, value));
				}
			}
		}

		public bool ShowEffectsOverride { get; private set; }

		private bool _windowOpen = false;

		private bool _loadingScreenActive = false;

		protected override void registerServices()
		{
			base.registerServices();
			_popupManager = FindObjectOfType<PopupManager>();
			_bus.Subscribe<ParkMessage>(OnParkInitialized);
			_bus.Subscribe<Navigate>(OnNavigate);
			_bus.Subscribe<PopupClosedMessage>(OnClosePopup);
			_bus.Subscribe<ShowLoadingScreenMessage>(OnShowLoadingScreen);
			_bus.Subscribe<HideLoadingScreenMessage>(OnHideLoadingScreen);
			// Effects arriving by message are only queued here; they are started from Update.
			_bus.Subscribe<EffectMessage>(OnEffect);

		}

		/// <summary>
		/// Queues an effect. Queued effects are started in Update; visual effects wait
		/// for the visible phase unless they should be shown immediately.
		/// </summary>
		/// <param name="msg">Message</param>
		private void OnEffect(EffectMessage msg)
		{
			var effect = msg.Effect;

			if (effect == null)
				return;

			_effects.Enqueue(effect);
		}

		/// <summary>
		/// Stops at the first visual effect that has to wait, so everything queued behind it waits
		/// too and start order stays FIFO.
		/// </summary>
		private void StartQueuedEffects()
		{
			while (_effects.Count > 0)
			{
				var nextEffect = _effects.Peek();
				if (nextEffect is IVisualEffect)
				{
					var visualEffect = nextEffect as IVisualEffect;
					if (!visualEffect.ShowImmediately && !_visible)
					{
						//Visible effects need to wait
						break;
					}
				}

				var effect = _effects.Dequeue();
				if (effect is IVisualEffect)
				{
					var visualEffect = effect as IVisualEffect;
					// Effects are parented to the overlay just before Start, because their Start
					// instantiates under Parent.
					visualEffect.SetParent(OverlayParent);
				}


				effect.Start();
			}
		}

		void Update()
		{
			StartQueuedEffects();
		}

		private void OnClosePopup(PopupClosedMessage m)
		{
			if (!_loadingScreenActive)
			{
				// Effects become visible again only when no window is open and no further popup is
				// queued.
				if (!_windowOpen && !_popupManager.HasNext())
				{
					Visible = true;
				}
			}
		}

		private void OnNavigate(Navigate nav)
		{
			// While a loading screen is up, navigation does not change visibility, but the window
			// state is still tracked.
			if (!_loadingScreenActive)
				Visible = (nav.Action == NavigateAction.Show) ? false : true;
			_windowOpen = nav.Action == NavigateAction.Show;
		}

		private void OnParkInitialized(ParkMessage m)
		{
			Visible = true;
			_loadingScreenActive = false;
		}

		private void OnShowLoadingScreen(ShowLoadingScreenMessage m)
		{
			Visible = false;
			_loadingScreenActive = true;
		}

		private void OnHideLoadingScreen(HideLoadingScreenMessage m)
		{
			Visible = true;
			_loadingScreenActive = false;
		}


	}
}
