/*
 * Keeps one AnimationResourceProvider per id, created by whichever of Load, Handle or
 * GetAnimationResourceProvider names that id first. Manifest definitions and loaded assets
 * therefore meet in the same provider, whatever order they arrive in.
 */
using System.Collections;
using System.Collections.Generic;
using GalsaNia.Animations;
using GalsaNia.Core.Resources;
using UnityEngine;

namespace AnimationsSystem
{
    public class AnimationRepository : IGraphLoader, IResourceTypeHandler
    {
        private readonly Dictionary<string, AnimationResourceProvider> _providers = new Dictionary<string, AnimationResourceProvider>();

        // Manifest element "animations": one "animation" child per id.
        public void Load(IGraphSerializer element)
        {
            foreach (var node in element.GetChildNodes("animation"))
            {
                // A repeated id replaces the earlier Definition; assets already added stay.
                GetProvider(node.GetAttribute("id", string.Empty)).Definition = node;
            }
        }

        // The assets of an "animations" resource go to the provider named like the resource.
        public IEnumerator Handle(ResourceDefinition def, object data)
        {
            var provider = GetProvider(def.name);
            var objects = data as IEnumerable<Object>;
            if (objects != null)
            {
                // Assets accumulate across calls with nothing removed or de-duplicated. Data of
                // any other type is ignored, though the provider is still created.
                provider.Assets.AddRange(objects);
            }
            else if (data is Object)
            {
                provider.Assets.Add((Object) data);
            }

            yield return null;
        }

        public IAnimationResourceProvider GetAnimationResourceProvider(string id)
        {
            return GetProvider(id);
        }

        private AnimationResourceProvider GetProvider(string id)
        {
            AnimationResourceProvider provider;
            if (!_providers.TryGetValue(id, out provider))
            {
                provider = new AnimationResourceProvider(id);
                _providers[id] = provider;
            }

            return provider;
        }
    }
}
