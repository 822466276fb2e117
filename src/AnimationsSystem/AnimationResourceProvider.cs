/*
 * Holds an id's definition node and its loaded Unity objects, and finds clips among them by name.
 */
using System.Collections.Generic;
using GalsaNia.Animations;
using GalsaNia.Core.Resources;
using UnityEngine;

namespace AnimationsSystem
{
    public class AnimationResourceProvider : IAnimationResourceProvider
    {
        public AnimationResourceProvider(string id)
        {
            Id = id;
            Assets = new List<Object>();
        }

        public string Id { get; private set; }

        public IGraphSerializer Definition { get; set; }

        public List<Object> Assets { get; private set; }

        public AnimationClip GetAnimationClip(string name)
        {
            foreach (var asset in Assets)
            {
                // Non-clip assets are skipped, and the first clip with exactly that name wins;
                // null means none matched.
                var clip = asset as AnimationClip;
                if (clip != null && clip.name == name)
                {
                    return clip;
                }
            }

            return null;
        }
    }
}
