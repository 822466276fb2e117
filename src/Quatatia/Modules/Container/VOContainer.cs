/*
 * Holds a placed container in the park: TemplateId returns its container_id, and Chambers holds
 * its interface-typed chamber entries.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.ValueObjects;

namespace Quatatia.Modules.Container
{
    public class VOContainer : VOParkObject
    {
        public string container_id { get; set; }

        public override string TemplateId
        {
            get { return container_id; }
        }

        public List<IContainerChamber> Chambers { get; set; }
    }
}
