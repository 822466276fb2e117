/*
 * Registers loaded textures in a CavePartsRepository under their object names.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Resources;
using Quatatia.Modules.CavePaintings;
using UnityEngine;

namespace Assets.Scripts.TypeHandlers
{
    public class TexturesTypeHandler : IResourceTypeHandler
    {
        private CavePartsRepository _cavePartsRepository;

        public TexturesTypeHandler(CavePartsRepository cavePartsRepository)
        {
            _cavePartsRepository = cavePartsRepository;
        }

        // Takes one texture or all textures of a loaded set, each under its own name.
        public IEnumerator Handle(ResourceDefinition def, object data)
        {
            // Wrapping a single object lets one loop handle both shapes of data.
            var objects = data as IEnumerable<Object> ?? new[] { data as Object };
            // OfType<Texture> also takes subclasses such as Texture2D; other objects and null data
            // add nothing.
            foreach (var texture in objects.OfType<Texture>())
            {
                _cavePartsRepository.Add(texture.name, texture);
            }

            yield return null;
        }
    }
}
