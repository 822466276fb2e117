/*
 * Subclasses implement Start, CommitInternal and CancelInternal. Every other hook is optional and
 * does nothing, or returns false, by default. Both ways of ending a mode share CleanUp, so
 * anything a mode sets up for its whole lifetime should be released there.
 */
using GalsaNia.Core.Game.Entities;

namespace GalsaNia.Core.Game.Input
{
    // Base of the input modes that work on cells: Commit and Cancel each run their own step and
    // then CleanUp; SetCurrentCell tells OnCurrentCellSet whether the cell changed.
    public abstract class InputMode : IInputMode
    {
        /// <summary>
        /// The cell given to the last SetCurrentCell call, used to tell whether the next call
        /// changes it.
        /// </summary>
        private Cell _currentCell;

        public abstract void Start();

        public void Commit()
        {
            CommitInternal();
            // CleanUp runs after the mode's own commit step, so that step can still use any state
            // CleanUp would release.
            CleanUp();
        }

        public void Cancel()
        {
            CancelInternal();
            CleanUp();
        }

        public void SetCurrentCell(Cell cell)
        {
            // changed is true only when the cell differs from the one given last, which lets a
            // subclass skip work when the cell repeats.
            var changed = cell != _currentCell;
            _currentCell = cell;
            OnCurrentCellSet(cell, changed);
        }

        public virtual void SetDown(bool down, Cell cell)
        {
        }

        public virtual void OnClicked(Cell cell)
        {
        }

        public virtual void OnEntitySelected(GameEntity entity)
        {
        }

        public virtual void OnEntityHeldDown(GameEntity entity)
        {
        }

        public virtual bool IsHotZone(Cell cell)
        {
            return false;
        }

        public virtual bool ShouldScrollAtBorder
        {
            get { return false; }
        }

        protected virtual void OnCurrentCellSet(Cell cell, bool changed)
        {
        }

        protected abstract void CommitInternal();

        protected abstract void CancelInternal();

        protected virtual void CleanUp()
        {
        }
    }
}
