/*
 * Executable command that carries a name and a dictionary of data to transfer.
 */
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Commands
{
    public interface ICommand
    {
        void Execute();

        string CommandName { get; }

        Dictionary<string, object> TransferData { get; }
    }
}
