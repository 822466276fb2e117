/*
 * Holds one action to run once a tutorial is fulfilled: its type, fixed at construction, and its
 * raw param nodes for the matching executer.
 */
using System;
using System.Collections.Generic;
using GalsaNia.Core.Resources;

namespace GalsaNia.Quatatia.Modules.Tutorial
{
    public class TutorialFulfilledAction
    {
        public TutorialFulfilledAction(FulfilledActionType type, IEnumerable<IGraphSerializer> actionParams)
        {
            Type = type;
            Params = actionParams;
        }

        public FulfilledActionType Type { get; private set; }
        public IEnumerable<IGraphSerializer> Params { get; private set; }
    }
}
