/*
 * Carries a tutorial step to event handlers, plus a settable Silent flag that handlers can read.
 */
using System;

namespace GalsaNia.Quatatia.Modules.Tutorial
{
    public class TutorialStepEventArgs : EventArgs
    {
        public TutorialStepEventArgs(TutorialStep step)
        {
            Step = step;
        }
        
        public TutorialStep Step { get; private set; }
        public bool Silent { get; set; }
    }
}
