/*
 * One component entry of a game object definition. GenericFactory copies state, visualstate,
 * animation, animationcompletestate, effect, workeractivity and interruptable into a
 * MeshRenderInfo for the entity's renderer.
 */
using GalsaNia.Core.Resources;


namespace GalsaNia.Quatatia.Park
{
    public class GameObjectComponentRef
    {
        public string id;
        public string compref;
        public string type;
        public string skin;
        public string resourcePack;
        public string state;
        public string visualstate;
        public string animationcompletestate;
        public string animation;
        public string effect;
        public string workeractivity;
        public bool interruptable;
    }
}
