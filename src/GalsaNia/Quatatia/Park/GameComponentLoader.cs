/*
 * Reads the "gamecomponent" children of a serialized graph into a tree of definitions (component,
 * then visual objects, then elements) and registers each component in the repository under its id.
 * Missing id and type attributes become empty strings.
 */
using GalsaNia.Core.Resources;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Park;

namespace GalsaNia.Quatatia.Park
{
    public class GameComponentLoader : IGraphLoader
    {
        private GameComponentRepository _repo;

        public GameComponentLoader(GameComponentRepository repo)
        {
            _repo = repo;
        }

        public void Load(IGraphSerializer element)
        {
            foreach (var gameComponentNode in element.GetChildNodes("gamecomponent"))
            {
                var gameComponent = LoadComponent(gameComponentNode);
                if (gameComponent != null)
                {
                    _repo.Add(gameComponent.id, gameComponent);
                }
            }
        }

        private GameObjectComponentDefinition LoadComponent(IGraphSerializer gameComponentNode)
        {
            var gameComponent = new GameObjectComponentDefinition();
            gameComponent.id = gameComponentNode.GetAttribute("id", string.Empty);
            gameComponent.type = gameComponentNode.GetAttribute("type", string.Empty);

            foreach (var visualObjectNode in gameComponentNode.GetChildNodes("visualobject"))
            {
                gameComponent.visualObjects.Add(LoadVisualObject(visualObjectNode));
            }

            return gameComponent;
        }

        private VisualObjectDefinition LoadVisualObject(IGraphSerializer visualObjectNode)
        {
            var visualObject = new VisualObjectDefinition();
            visualObject.id = visualObjectNode.GetAttribute("id", string.Empty);

            foreach (var elementNode in visualObjectNode.GetChildNodes("element"))
            {
                visualObject.elements.Add(LoadVisualElement(elementNode));
            }

            return visualObject;
        }

        private VisualElementDefinition LoadVisualElement(IGraphSerializer elementNode)
        {
            var element = new VisualElementDefinition();
            // cellX and cellY default to "0"; a non-numeric value makes int.Parse throw
            // FormatException.
            element.cell = Cell.GetCell(int.Parse(elementNode.GetAttribute("cellX", "0")), int.Parse(elementNode.GetAttribute("cellY", "0")), 0);

            // The element's first child of any name holds its content, and that child's tag name
            // becomes the element type.
            var content = elementNode.GetChildNode("*");
            element.type = content.Name;

            element.suffix = content.GetAttribute("suffix", string.Empty);
            // offsetX and offsetY are effectively required, because their default is empty, which
            // float.Parse rejects. scale defaults to 1.0, and parsing follows the current
            // culture's decimal separator.
            element.offsetX = float.Parse(content.GetAttribute("offsetX", string.Empty));
            element.offsetY = float.Parse(content.GetAttribute("offsetY", string.Empty));
            element.scale = float.Parse(content.GetAttribute("scale", "1.0"));

            return element;
        }
    }
}
