/*
 * A serializable data holder with no logic: one list per kind of template, plus Checksum and
 * ChecksumMatches. It is the T of ParkService's getGamePrototypes call, so UpJsonCall turns the
 * call's JSON result into it. A result that is missing or JSON null yields null rather than an
 * empty instance.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Agriculture.Park;
using GalsaNia.Quatatia.Modules.Animals.Park;
using GalsaNia.Quatatia.Modules.Construction;
using GalsaNia.Quatatia.Modules.Decoration;
using GalsaNia.Quatatia.Modules.Enclosures;
using GalsaNia.Quatatia.Modules.Pets;
using GalsaNia.Quatatia.Park.MaterialSupplier;
using GalsaNia.Quatatia.ValueObjects;
using Quatatia.Modules.Container;

namespace GalsaNia.Quatatia.WebServices.DataTransfer
{
    /// <summary>
    /// The templates of every kind of park object, answered by park.getGamePrototypes.
    /// </summary>
    [System.Serializable]
    public class GetGamePrototypesResponse
    {
        public List<VOAnimalTemplate> animals;
        public List<VODecorationTemplate> decorations;
        public List<VOPetsTemplate> pets;
        public List<VOEnclosureTemplate> enclosures;
        public List<VOBuildingTemplate> buildings;
        public List<VOMaterialSupplierTemplate> materialSuppliers;
        public List<VOFieldTemplate> fields;
        public List<VOConstructionPlan> constructions;
        public List<VOContainerTemplate> containers;

        public string Checksum;

        public bool ChecksumMatches;
    }
}
