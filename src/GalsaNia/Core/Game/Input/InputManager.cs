using System;
using GalsaNia.Core.Game.Entities;

namespace GalsaNia.Core.Game.Input
{
    // Runs one input mode at a time and hands it the park input. Starting a mode cancels the one
    // running; stopping a mode commits or cancels it as the reason says and then runs the default
    // mode again, unless the stopped mode started another one meanwhile. A mode that places
    // something starts at the cell in the middle of the view, with the scene's placement controls.
    public class InputManager : IInputManager
    {
        private IInputMode _currentInputMode;
        private IInputMode _defaultInputMode;
        private bool _replacing;

        public event EventHandler OnInputModeChanged;

        public IInputMode DefaultInputMode
        {
            set { _defaultInputMode = value; }
        }

        public IWorldPositionProvider WorldView { get; set; }

        public float HandledTouchX { get; set; }

        public float HandledTouchY { get; set; }

        public bool SchouldScrollAtBorder
        {
            get { return _currentInputMode != null && _currentInputMode.ShouldScrollAtBorder; }
        }

        public IInputMode GetCurrentInputMode()
        {
            return _currentInputMode;
        }

        public void StartInputMode(IInputMode mode)
        {
            var previous = _currentInputMode;
            _currentInputMode = null;
            if (previous != null && previous != mode)
            {
                _replacing = true;
                try
                {
                    previous.Cancel();
                }
                finally
                {
                    _replacing = false;
                }
            }

            _currentInputMode = mode;
            var placing = mode as IStartPositionInputMode;
            if (placing != null && WorldView != null)
            {
                placing.StartPosition = WorldView.GetCurrentWorldViewCell();
            }
            var committable = mode as GalsaNia.Quatatia.Input.ICommittableInputMode;
            if (committable != null)
            {
                committable.ButtonProvider = UnityEngine.Object.FindObjectOfType<GalsaNia.Quatatia.Input.Scripts.PlacementButtonProvider>();
            }

            mode.Start();
            RaiseInputModeChanged();
        }

        public void StopInputMode(InputModeStop reason = InputModeStop.Cancel)
        {
            var stopped = _currentInputMode;
            // The default mode is not stopped, and a mode cancelled because another one starts
            // needs no default mode after it.
            if ((stopped != null && stopped == _defaultInputMode) || (stopped == null && _replacing))
            {
                return;
            }

            _currentInputMode = null;
            if (stopped != null)
            {
                switch (reason)
                {
                    case InputModeStop.Commit:
                    case InputModeStop.Completed:
                    case InputModeStop.OK:
                        stopped.Commit();
                        break;
                    case InputModeStop.Don_t:
                        break;
                    default:
                        stopped.Cancel();
                        break;
                }
            }

            // The stopped mode may have started the next one itself.
            if (_currentInputMode == null && _defaultInputMode != null)
            {
                _currentInputMode = _defaultInputMode;
                _defaultInputMode.Start();
            }

            RaiseInputModeChanged();
        }

        public bool Handles(Cell cell)
        {
            return _currentInputMode != null && _currentInputMode.IsHotZone(cell);
        }

        public void InjectDown(Cell cell)
        {
            if (_currentInputMode != null)
            {
                _currentInputMode.SetDown(true, cell);
            }
        }

        public void InjectUp(Cell cell)
        {
            if (_currentInputMode != null)
            {
                _currentInputMode.SetDown(false, cell);
            }
        }

        public void InjectCurrentCell(Cell cell)
        {
            if (_currentInputMode != null)
            {
                _currentInputMode.SetCurrentCell(cell);
            }
        }

        public void InjectClicked(Cell cell)
        {
            if (_currentInputMode != null)
            {
                _currentInputMode.OnClicked(cell);
            }
        }

        // Both clicks of a double click already arrive as clicks; no mode takes the pair itself.
        public void InjectDoubleClick(Cell cell)
        {
        }

        public void InjectEntitySelected(GameEntity entity)
        {
            if (_currentInputMode != null)
            {
                _currentInputMode.OnEntitySelected(entity);
            }
        }

        public void InjectEntityHeldDown(GameEntity entity)
        {
            if (_currentInputMode != null)
            {
                _currentInputMode.OnEntityHeldDown(entity);
            }
        }

        private void RaiseInputModeChanged()
        {
            if (OnInputModeChanged != null)
            {
                OnInputModeChanged(this, EventArgs.Empty);
            }
        }
    }
}
