/*
 * Runs an input mode in which the player picks a target for a potion. Start spawns highlight
 * arrows over every entity that can take one of the potion's effects, focuses the camera on the
 * first of them, hides their acceleration or production info, turns on the potion overlay and
 * shows a hint. Selecting an entity hands the effects to the potion manager. Selecting, clicking a
 * cell, holding down an entity or committing all stop the mode as cancelled. Cancel clears the
 * effects, arrows, hint and overlay, and employee assignment messages rebuild the arrows.
 */
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Input;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Input;
using GalsaNia.Quatatia.Modules.Hints;
using GalsaNia.Quatatia.Modules.Info;
using GalsaNia.Quatatia.Modules.Info.Scripts;
using GalsaNia.Quatatia.Modules.Items.Production;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Services;
using UnityEngine;
using GalsaNia.Assets.Quatatia.Modules.Employees.Messages;

namespace GalsaNia.Quatatia.Modules.Items.Potions
{
    public class PotionEffectInputMode : IInputMode
    {
        private IInputManager _input;
        private IMessageBus _bus;
        private IUserProduct _product;
        private IPotionEffects _effects;

        public Transform ScreenOverlay;

        public PotionEffectInputMode(IInputManager input, IMessageBus bus, IUserProduct product)
        {
            _input = input;
            _bus = bus;
            _product = product;
            // The effects come from the template's extension data; when this is null, no arrows
            // are spawned.
            _effects = product.ProductTemplate.GetExtensionData<IPotionEffects>();

			_bus.Subscribe<AssignEmployeeMessage>(OnMessageReceived);
        }

        public void Start()
        {
            SpawnArrowsAndHideIngameInfo();

            EnableEffect();
            ShowHint();
        }

		private void OnMessageReceived(MessageBase message)
		{
			Refresh();
		}

		public void Refresh()
		{
			ClearArrows ();
			SpawnArrowsAndHideIngameInfo ();
		}


		/// <summary>
		/// Targets come with one entry per matching effect, so an entity matching two effects
		/// appears twice. Only one info type is hidden per target: acceleration info first, and
		/// production info only when no acceleration info is visible.
		/// </summary>
		private void SpawnArrowsAndHideIngameInfo()
		{
			if (_effects != null)
			{
				var targets = ServiceLocator.Instance.GetService<IPotionManager>().GetValidPotionTargets(_effects);

				if (targets.Count > 0)
				{
					_bus.Publish<FocusMessage>(new FocusMessage(targets[0].Spatial.CenterCell, this, true));
					// Each arrow is offset by 250 on the y axis above its target.
					_bus.Publish<ShowEntityHighlightArrowsMessage>(new ShowEntityHighlightArrowsMessage(this, targets, null, null, new Vector3(0, 250, 0)));

					foreach (var target in targets)
					{
						if (IngameInfoManager.Instance.IsIngameInfoVisible(typeof(AccelerateIngameInfo), target))
						{
							_bus.Publish<HideIngameInfoMessage>(new HideIngameInfoMessage(this, typeof(AccelerateIngameInfo), target));
						}
						else if (IngameInfoManager.Instance.IsIngameInfoVisible(typeof(ProductionIngameInfo), target))
						{
							_bus.Publish<HideIngameInfoMessage>(new HideIngameInfoMessage(this, typeof(ProductionIngameInfo), target));
						}
					}
				}
			}
		}

		/// <summary>
		/// The arrows message with a sender and no targets is used to remove the arrows.
		/// </summary>
		protected void ClearArrows()
		{
			_bus.Publish<ShowEntityHighlightArrowsMessage>(new ShowEntityHighlightArrowsMessage(this));
		}

        public bool ShouldScrollAtBorder { get { return false; } }

        public void Cancel()
        {
            // Setting the effects to null makes any later Refresh spawn no arrows.
            _effects = null;
            ClearArrows();
            HideHint();
            DisableEffect();
        }

        public void Commit()
        {
            _input.StopInputMode(InputModeStop.Cancelled);
        }

        public bool IsHotZone(Cell cell)
        {
            return false;
        }

        public void OnClicked(Cell cell)
        {
            _input.StopInputMode(InputModeStop.Cancelled);
        }

        public void OnEntityHeldDown(GameEntity entity)
        {
            _input.StopInputMode(InputModeStop.Cancelled);
        }

        /// <summary>
        /// The potion manager applies every matching handler or shows a not-available popup, and
        /// the mode then stops either way.
        /// </summary>
        public void OnEntitySelected(GameEntity entity)
        {
            ServiceLocator.Instance.GetService<IPotionManager>().CheckAndApplyPotionHandlers(_effects, entity, _product);
            _input.StopInputMode(InputModeStop.Cancelled);
        }

        public void SetCurrentCell(Cell cell) {}
        public void SetDown(bool down, Cell cell)
        {
        }

        public void EnableEffect()
        {
            _bus.Publish(new PotionEffectInputModeStartedMessage(this));
        }

        public void DisableEffect()
        {
            _bus.Publish(new PotionEffectInputModeEndedMessage(this));
        }

        private void ShowHint()
        {
            // The hint id must match the one in HideHint, or the hint is not removed on Cancel.
            _bus.Publish(new ShowHintMessage(this, new HintConfig("potion_effect_input_mode", Loca.Get("hint_potion_effect"))));
        }

        private void HideHint()
        {
            _bus.Publish(new HideHintMessage(this, "potion_effect_input_mode"));
        }

        protected IEntityManager EntityManager
        {
            get
            {
                return ServiceLocator.Instance.GetService<IInstanceManager>().Current.EntityManager;
            }
        }

    }
}
