/*
 * Message carrying only its sender, used to announce that a family was selected.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Family
{
    public class FamilySelectedMessage : MessageBase 
    { 
        public FamilySelectedMessage (object sender) : base (sender) { }
    }
}
