/*
 * Declares the input manager that holds the current input mode and forwards injected touches,
 * clicks and entity selections to it. The manager reports mode changes through OnInputModeChanged.
 * Handles and SchouldScrollAtBorder let callers ask about cells and border scrolling.
 */
using System;
using GalsaNia.Core.Game.Entities;

namespace GalsaNia.Core.Game.Input
{
    public interface IInputManager
    {
        event EventHandler OnInputModeChanged;

        IInputMode DefaultInputMode { set; }

        IWorldPositionProvider WorldView { set; }

        float HandledTouchX { set; }

        float HandledTouchY { set; }

        bool SchouldScrollAtBorder { get; }

        IInputMode GetCurrentInputMode();

        void StartInputMode(IInputMode mode);

        void StopInputMode(InputModeStop reason = InputModeStop.Cancel);

        bool Handles(Cell cell);

        void InjectDown(Cell cell);

        void InjectUp(Cell cell);

        void InjectCurrentCell(Cell cell);

        void InjectClicked(Cell cell);

        void InjectDoubleClick(Cell cell);

        void InjectEntitySelected(GameEntity entity);

        void InjectEntityHeldDown(GameEntity entity);
    }
}
