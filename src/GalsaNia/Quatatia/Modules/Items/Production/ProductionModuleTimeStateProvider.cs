/*
 * Feeds a scrolling message for a production building: the remaining production time as text, the
 * building's cell and the centre of its occupied cells. End raises the Kill event so listeners can
 * remove the message.
 */
using System;
using System.Linq;
using GalsaNia.Core.Game;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Info;
using UnityEngine;


namespace GalsaNia.Quatatia.Modules.Items.Production
{
    public class ProductionModuleTimeStateProvider: IScrollingMessageStateProvider
    {
        #region IScrollingMessageStateProvider implementation

		private readonly ProductionEntityModule _subject;


        public ProductionModuleTimeStateProvider(ProductionEntityModule subject)
        {
			_subject = subject;
        }

		public string Text {
			get {
			    // Text is empty while the slot has no completion time, such as when it is only
			    // planned or waiting for a worker.
			    return _subject.ProductionSlot.CompletionTime != null ?  DateUtils.timeSpanString(_subject.ProductionSlot.CompletionTime.GetRemainingSeconds(), false) : string.Empty;
			}
		}
        
		public Cell Cell {
			get {
				return _subject.Owner.Spatial.Cell;
			}
		}
        
        public Vector3 WorldPosition {
			get {
                // Averages the cell centres with Y mapped to negative Z: cells (0,0) and (1,0)
                // give (0.5,0,-0.5) and (1.5,0,-0.5), which average to (1,0,-0.5).
                Vector3 returnValue = new Vector3();
                foreach (Cell cell in _subject.Owner.Spatial.OccupiedCells)
                {
                    returnValue += new Vector3(cell.X + 0.5f, 0, -cell.Y - 0.5f);
                }
                returnValue /= _subject.Owner.Spatial.OccupiedCells.Count();
				return returnValue;
			}
		}

        /// <summary>
        /// Explicit interface event backed by the private KillInvoker, which is raised only through
        /// OnKill.
        /// </summary>
        event EventHandler IScrollingMessageStateProvider.Kill
        {
            add { KillInvoker += value; }
            remove { KillInvoker -= value; }
        }
        private event EventHandler KillInvoker;
        protected virtual void OnKill()
        {
            EventHandler handler = KillInvoker;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }
        public void End()
        {
            OnKill();
        }
        #endregion
    }
}
