/*
 * Shows one production slot as a card, building on the production view model. Assigning Slot also
 * assigns Production, whose setter runs the overridden Refresh. Refresh, a one-second timer and
 * the quantity buttons then set button visibility, the time label and the amount from the slot's
 * Started, Planned, CompletionTime and MayProduce state. Quantity changes are written back into
 * the slot. Start, cancel, accelerate and collect are sent up the hierarchy with
 * SendMessageUpwards, passing this view model, and the slot flags are changed afterwards.
 */
using UnityEngine.UI;
using GalsaNia.Quatatia.Modules.Items.Products.Scripts;
using UnityEngine;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Items.Equipment;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.User;
using GalsaNia.Core.Service;

namespace GalsaNia.Quatatia.Modules.Items.Production
{
    public class ProductionSlotViewModel : ProductionViewModel
    {
        /// <summary>
        /// Backing field for Slot; the same object is also stored as the base Production.
        /// </summary>
        private IProductionSlot _slot;
        public RectTransform NewProductionState;
        public Image Lock;
        public RectTransform CurrentProductionState;
        public Text AmountLabel;

        public IProductionSlot Slot
        {
            get
            {
                return _slot;
            }
            set
            {
                // _slot must be stored before Production is assigned, because Production's setter
                // calls Refresh, which reads Slot.
                this._slot = value;
                this.Production = _slot;
            }
        }

        public override void OnAwake()
        {
            base.OnAwake();

            // Both quantity buttons get a ButtonClickDelay component when the card wakes.
            ButtonIncrease.gameObject.AddComponent<ButtonClickDelay>();
            ButtonDecrease.gameObject.AddComponent<ButtonClickDelay>();
        }

        protected override void Init()
        {
            base.Init();

            StartTimer(1.0f);
        }

        protected override void Refresh()
        {
            // Without a slot the card is hidden and nothing else is updated.
            if (Slot == null)
            {
                gameObject.SetActive(false);
                return;
            }

            gameObject.SetActive(true);

            // The product template is looked up only when a conversion is selected.
            var product = SelectedConversion != null ? _productManager.GetTemplate(SelectedConversion.ProductId) : null;

            // Buttons and labels are updated only when a conversion is selected and the slot has a
            // conversion id. Otherwise the card stays visible with its previous contents.
            if (SelectedConversion != null
                && Slot.ProductConversionId != null)
            {
                if (ButtonIncrease != null)
                {
                    ButtonIncrease.gameObject.SetActive(Slot.MayProduce);
                }

                if (ButtonDecrease != null)
                {
                    ButtonDecrease.gameObject.SetActive(Slot.MayProduce);
                }

                if (ButtonSelect != null)
                {
                    ButtonSelect.gameObject.SetActive(Slot.MayProduce);
                }

                if (ButtonFinish != null)
                {
                    // Finish appears only once a completion time exists and no seconds remain.
                    ButtonFinish.gameObject.SetActive(Slot.CompletionTime != null && Slot.CompletionTime.GetRemainingSeconds() <= 0);
                }

                // Do not allow acceleration when finished
                if (ButtonAccelerate != null)
                {
                    // A started slot that has no completion time yet also counts as unfinished
                    // here.
                    ButtonAccelerate.gameObject.SetActive(Slot.Started && ((Slot.CompletionTime == null) || (Slot.CompletionTime.GetRemainingSeconds() > 0)));
                }

                if (ButtonCancel != null)
                {
                    ButtonCancel.gameObject.SetActive(Slot.Started || Slot.Planned);
                }

                // The base SetQuantity raises values below 1 to 1 before the value is stored back
                // into the slot.
                SetQuantity(Slot.Quantity);

                UpdateTime();

                UpdateTools();

                // For a slot that may produce, this overrides the visibility set above: increase
                // shows only below MaxProduction, and decrease only above 1.
                if (Slot.MayProduce)
                {
                    UpdateButtons();
                }

                //Show product Infos
                string title = string.Empty;
                string description = string.Empty;

                // product is non-null here because SelectedConversion was checked above. Title and
                // description are shown through Loca.Get.
                title += Loca.Get(product.Translation);
                description += Loca.Get(product.DescriptionTranslation);

                DescriptionLabel.text = description;
                TitleLabel.text = title;
            }
        }

        public void IncreaseAmount()
        {
            // For example, at Quantity 5 with MaxProduction 5 the amount stays 5.
            if (Quantity + 1 <= Slot.MaxProduction)
            {
                SetQuantity(Quantity + 1);
            }

            UpdateButtons();
        }

        public void DecreaseAmount()
        {
            // At Quantity 1 this still calls SetQuantity(0), which the base raises back to 1, so
            // the amount never drops below 1.
            if (Quantity - 1 >= 0)
            {
                SetQuantity(Quantity - 1);
            }

            UpdateButtons();
        }

        public void OnStartProduction()
        {
            // SendMessageUpwards runs its receivers synchronously, so they handle the message
            // before Planned is set to true.
            transform.parent.SendMessageUpwards("OnStartProduction", this);
            Slot.Planned = true;
        }

        public void OnCancelProduction()
        {
            transform.parent.SendMessageUpwards("OnCancelProduction", this);
        }

        public void OnAccelerateProduction()
        {
            transform.parent.SendMessageUpwards("OnAccelerateProduction", this);
            // After forwarding the request, the slot is locally marked as not started.
            _slot.Started = false;
        }

        public void OnCollectProduction()
        {
            transform.parent.SendMessageUpwards("OnCollectProduction", this);
            _slot.Started = false;
        }

        private void UpdateButtons()
        {
            ButtonIncrease.gameObject.SetActive(Quantity < Slot.MaxProduction);
            ButtonDecrease.gameObject.SetActive(Quantity > 1);
        }

        protected override void SetQuantity(int amount)
        {
            base.SetQuantity(amount);

            Slot.Quantity = Quantity;

            ButtonSelect.interactable = (Quantity > 0);

            if (AmountLabel != null)
            {
                // Shows the amount with an "x" suffix, for example "3x".
                AmountLabel.text = Quantity + "x";
            }
        }

        protected override void OnTimerTick()
        {
            base.OnTimerTick();

            // The countdown and the finish button are refreshed only while the slot has a
            // completion time.
            if (Slot != null && Slot.CompletionTime != null)
            {
                UpdateTime();

                ButtonFinish.gameObject.SetActive(Slot.CompletionTime.GetRemainingSeconds() <= 0);
            }
        }

        /// <summary>
        /// Running slots show a countdown, the finished label, or a prompt when no completion time
        /// exists yet. Idle slots show the planned total: Quantity 3 with Duration 60 gives
        /// timeString(180).
        /// </summary>
        protected override void UpdateTime()
        {
            if (TimeLabel == null)
            {
                return;
            }

            if (Slot == null)
            {
                return;
            }

            if (Slot.Started)
            {
                if (Slot.CompletionTime != null)
                {
                    if (Slot.CompletionTime.GetRemainingSeconds() <= 0)
                    {
                        TimeLabel.text = Loca.Get("finished_label");
                    }
                    else
                    {
                        TimeLabel.text = DateUtils.timeString(Slot.CompletionTime.GetRemainingSeconds());
                    }
                }
                else
                {
                    TimeLabel.text = "Assign worker now!";
                }
            }
            else
            {
                TimeLabel.text = DateUtils.timeString(Quantity * SelectedConversion.Duration);
            }
        }

        protected override void UpdateProduct(ProductQuantity vm, ProductUserCount data)
        {

            // Source counts are highlighted and the user's stock is shown only before the slot has
            // started.
            vm.HighlightValidCount = !Slot.Started;
            vm.ShowUserCount = !Slot.Started;
            base.UpdateProduct(vm, data);
        }

    }
}
