/*
 * Shows a timed info panel for an animal in its feeding phase: its localized name and icon, the
 * collect results as a product list, and a countdown until hunger runs out. It also offers to
 * release the animal through a yes/no popup. Init resolves services and the animal's collect
 * module, then Refresh fills everything; each OnTick only recomputes the countdown.
 */
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Animals.Collect;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Employees.WorkingOptions;
using GalsaNia.Quatatia.Modules.Info.Scripts;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Items.Products.Scripts;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User;
using GalsaNia.Quatatia.Helper;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Animals.Collect
{
    public class AnimalFeedIngameInfo : IngameInfoWithTimer
    {
        public Image Icon;
        public Text Name;
        public ListConfig ListConfig;

        private ListProvider<VOCollectResult, ProductQuantity> _listContentProvider;
        private AnimalCollectModule _collectModule;
        private IProductManager _productManager;
        private TimeSpan _diff;

        public AnimalFeedIngameInfo()
        {
        }

        protected override bool IgnoreAlwaysShow
        {
            get { return true; }
        }

        public override void Init()
        {
            base.Init();
            _diff = ServiceLocator.Instance.GetService<IUserManager>().ClientServerTimeDiff;
            _productManager = ServiceLocator.Instance.GetService<IProductManager>();
            // The provider is created on the first Init only, so later Inits reuse it together
            // with its UpdateReward binding.
            if (_listContentProvider == null)
            {
                _listContentProvider = new ListProvider<VOCollectResult, ProductQuantity>(ListConfig)
                {
                    UpdateDelegate = UpdateReward
                };
            }
            _collectModule = Entity.GetModule<AnimalCollectModule>();
            _doScale = false;
            // Hunger divided by decay, times 60, is the countdown base in seconds. When it is zero
            // or less the label reads "now possible", and RefreshTime leaves it untouched.
            if (_collectModule.Animal.Data.HungerValue * 60f / _collectModule.Animal.Data.HungerDecay <= 0)
            {
                TimeLabel.text = Loca.Get("label_now_possible");
            }
            Refresh();
        }

        private void UpdateReward(ProductQuantity vm, VOCollectResult data)
        {
            if (data != null)
            {
                // Shows the template's raw quantity, not the bonus-scaled amount that is actually
                // collected; a null entry clears the slot.
                vm.ProductCount = new ProductUserCount()
                {
                    Product = _productManager.GetTemplate(data.ProductId),
                    Count = data.Quantity,
                };
            }
            else
            {
                vm.ProductCount = null;
            }
        }

        private void Refresh()
        {
            RefreshTime();

            _listContentProvider.UpdateData(_collectModule.Animal.Template.CollectInfo.Results);
            Name.text = Loca.Get("animal_" + _collectModule.Animal.Data.animal_id + "_name");
            Icon.sprite = IconUtils.GetIcon("animals/" + _collectModule.Animal.Template.id);
        }

        protected override void OnTick()
        {
            base.OnTick();
            RefreshTime();
        }

        private void RefreshTime()
        {
            // Example: HungerValue 10 and HungerDecay 5 give 120 seconds; if 30 seconds have
            // passed since LastSimUpdate, the label shows 90 seconds.
            var timeLeft = _collectModule.Animal.Data.HungerValue * 60f / _collectModule.Animal.Data.HungerDecay;
            if (timeLeft <= 0)
            {
                return;
            }
            // Takes the time elapsed since the last simulation update, corrects it by the
            // client-server clock difference and truncates it to whole seconds.
            var totalSeconds = (int)DateTime.UtcNow.Subtract(_collectModule.LastSimUpdate).Subtract(_diff).TotalSeconds;
            timeLeft -= totalSeconds;
            // The label goes blank once the countdown reaches zero.
            TimeLabel.text = timeLeft > 0 ? DateUtils.timeSpanString(timeLeft) : string.Empty;
        }

        public void SetAnimalFree()
        {
            // Only the yes button gets a callback, which runs SetAnimalFreeCommand; the no button
            // has none.
            var cfg = new NotificationConfig(typeof(StandardNotification), new NotificationButton[]
            {
                new NotificationButton(Loca.Get("alert_button_yes"), OnFreeAnimalSubmit),
                new NotificationButton(Loca.Get("alert_button_no"))
            }, new StandardNotificationData()
            {
                Content = Loca.Get("popup_free_animal_description"),
                Title = Loca.Get("popup_free_animal_title"),
                Icon = "animals/" + _collectModule.Animal.Template.id
            });
            _messageBus.Publish(new ShowPopupMessage(this, cfg));
        }

        private void OnFreeAnimalSubmit(INotification notification)
        {
            SetAnimalFreeCommand setAnimalFree = new SetAnimalFreeCommand(_collectModule.Animal);
            setAnimalFree.Execute();
        }
    }
}
