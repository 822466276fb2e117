/*
 * Lists a container's chambers as swipe-list tiles and opens a chamber when its tile is tapped.
 * OnAwake creates the list provider once, and Init needs it to exist. Init builds one unlocked
 * tile for each chamber module that the container's owner has. It then adds one locked tile for
 * each template chamber that has no module and hands the list to the provider. OnRoomSelected
 * passes taps on unlocked tiles to the container module.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.DataBinding;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Windows;
using GalsaNia.Quatatia.Payment;
using UnityEngine;

namespace Quatatia.Modules.Container.ui 
{
    public class ContainerWindow : BaseWindow<ContainerWindowAction>
    {
        public SwipeListConfig ListConfig;

        private SwipeListContentProvider<ContainerChamberViewModel, ContainerChamberViewData> _pageContentProvider;

        private ContainerModule _container;
        private IContainerManager _containerManager;

        List<ContainerChamberViewData> _chambers;

        protected override void Init()
        {
            base.Init();
            _containerManager = _serviceLocator.GetService<IContainerManager>();
            _container = _windowAction.Container;

            List<IContainerChamberTemplate> chambersTemplates = _containerManager.GetChamberTemplates(_container.Data.container_id);

            IEnumerable<IContainerChamberModule> chambersModules = _container.Owner.GetModules<IContainerChamberModule>();

            _chambers = new List<ContainerChamberViewData>();
            // Unlocked tiles come first, in module order; a tile is flagged when its module needs
            // action or has new content.
            foreach (IContainerChamberModule unlockedChamber in chambersModules)
            {
                _chambers.Add(new ContainerChamberViewData
                    {
                        ChamberId = unlockedChamber.Data.Id,
                        ActionRequired = unlockedChamber.ActionRequired || unlockedChamber.NewContent,
                        IsUnlocked = true
                    });
            }

            foreach (IContainerChamberTemplate chamber in chambersTemplates)
            {
                // A template whose id matches an existing module is skipped, so each chamber
                // appears once; the remaining templates follow the unlocked tiles in template
                // order.
                if (chambersModules.Any(c => c.Data.Id.Equals(chamber.Id)))
                {
                    continue;
                }

                _chambers.Add(new ContainerChamberViewData
                    {
                        ChamberId = chamber.Id,
                        ActionRequired = false,
                        IsUnlocked = false,
						Unlockable = _containerManager.ChamberUnlockable(chamber),
						MinEvolevel = chamber.MinEvoLevel
                    });
            }

            // Relies on OnAwake having created _pageContentProvider; otherwise this call would
            // fail on null.
            _pageContentProvider.UpdateData(_chambers);
            ListConfig.UpdateDataProvider(_pageContentProvider);
        }

        public override void OnAwake()
        {
            base.OnAwake();
            if (_pageContentProvider == null)
            {
                _pageContentProvider = new SwipeListContentProvider<ContainerChamberViewModel, ContainerChamberViewData>(ListConfig)
                    {
                        UpdateDelegate = UpdateChamberView,
                        ResetDelegate = ResetChamberView
                    };
            }
        }

        private void UpdateChamberView(ContainerChamberViewModel model, ContainerChamberViewData data, int index)
        {
            model.Data = data;
        }

        private void ResetChamberView(ContainerChamberViewModel model, int index)
        {
            model.Data = null;
        }

        public void OnRoomSelected(GameObject go)
        {
            var iBinder = go.GetComponent<Binder>();
            IViewModel model = iBinder.GetViewModel();
            ContainerChamberViewModel vm = model as ContainerChamberViewModel;
            // Taps on locked tiles and on tiles without data are ignored. The cast assumes the
            // binder holds a ContainerChamberViewModel; any other model makes vm null, and the
            // Data access then throws.
            if (vm.Data != null && vm.Data.IsUnlocked)
            {
                _container.ChamberClicked(vm.Data.ChamberId);
            }
        }
    }
}
