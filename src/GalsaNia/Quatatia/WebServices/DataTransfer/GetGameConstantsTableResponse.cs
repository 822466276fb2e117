using System.Collections.Generic;

namespace GalsaNia.Quatatia.WebServices.DataTransfer
{
    /// <summary>
    /// Game constant name to value (a number or a numeric string), answered by
    /// util.getGameConstantsTable.
    /// </summary>
    public class GetGameConstantsTableResponse : Dictionary<string, object>
    {
    }
}
