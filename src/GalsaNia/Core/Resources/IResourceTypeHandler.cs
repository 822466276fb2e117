/*
 * Handles a resource definition and its data through a returned enumerator.
 */
using System.Collections;

namespace GalsaNia.Core.Resources
{
    public interface IResourceTypeHandler
    {
        IEnumerator Handle(ResourceDefinition def, object data);
    }
}
