/*
 * Plain data classes for the tree built by GameComponentLoader: a component holds visual objects,
 * and each visual object holds elements with a cell, a type taken from the tag name, a suffix,
 * offsets and a scale. The lists start empty so the loader can append to them directly.
 */
using System.Collections.Generic;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Resources;

namespace GalsaNia.Quatatia.Park
{
    public class VisualElementDefinition
    {
        public Cell cell;
        public string type;
        public string suffix;
        public float offsetX;
        public float offsetY;
        /// <summary>
        /// The loader sets this to 1.0 when the attribute is absent.
        /// </summary>
        public float scale;

        public VisualElementDefinition()
        {
        }
    }

    public class VisualObjectDefinition
    {
        public string id;
        public List<VisualElementDefinition> elements = new List<VisualElementDefinition>();
        public VisualObjectDefinition()
        {
        }
    }

    public class GameObjectComponentDefinition
    {
        public string id;
        public string type;
        public List<VisualObjectDefinition> visualObjects = new List<VisualObjectDefinition>();
        public GameObjectComponentDefinition()
        {
        }
    }
}
