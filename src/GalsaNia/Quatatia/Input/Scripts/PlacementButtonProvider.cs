using Alvario.Stonies.Messages;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Input;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Park;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Input.Scripts
{
    // The placement controls of a mode placing an entity: confirm commits it (enabled only while
    // the entity stands on valid cells), cancel cancels it, flip flips the entity, remove takes a
    // removable moved entity out of the park.
    public class PlacementButtonProvider : MonoBehaviour
    {
        public Button Confirm;
        public Button Cancel;
        public Button Flip;
        public Button Remove;

        private GameEntity _entity;

        public bool ConfirmEnabled { get { return Confirm.interactable; } set { Confirm.interactable = value; } }

        private IInputManager InputManager
        {
            get { return ServiceLocator.Instance.GetService<IInputManager>(); }
        }

        void Awake()
        {
            ServiceLocator.Instance.GetService<IMessageBus>().Subscribe<MoveEntityStartedMessage>(m => _entity = m.GameEntity);
            Confirm.onClick.AddListener(() => InputManager.StopInputMode(InputModeStop.Commit));
            Cancel.onClick.AddListener(() => InputManager.StopInputMode(InputModeStop.Cancel));
            Flip.onClick.AddListener(() => ((IPlacementInputMode)InputManager.GetCurrentInputMode()).Flip());
            Remove.onClick.AddListener(OnRemoveClicked);
        }

        private void OnRemoveClicked()
        {
            var mode = InputManager.GetCurrentInputMode() as ICommittableInputMode;
            if (mode != null && mode.EntityRemoveable())
            {
                InputManager.StopInputMode(InputModeStop.Cancel);
                _entity.GetModule<IGameEntityDataProvider>().CommitEntityRemoval();
            }
        }
    }
}
