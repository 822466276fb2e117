using System;

namespace GalsaNia.Quatatia.Modules.Tutorial
{
    /// <summary>
    /// Class with information about a tutorial when an event is fired
    /// </summary>
    public class TutorialEventArgs : EventArgs
    {
        /// <summary>
        /// Step is optional and null when the event concerns the whole tutorial.
        /// </summary>
        public TutorialEventArgs(ITutorial tutorial, TutorialStep step = null)
        {
            Tutorial = tutorial;
            Step = step;
        }
        
        /// <summary>
        /// Gets the tutorial.
        /// </summary>
        /// <value>The tutorial.</value>
        public ITutorial Tutorial { get; private set; }

        public TutorialStep Step { get; private set; }
        
    }
}
