/*
 * Immutable settings for one button that a tutorial step keeps usable: its Id, an optional SubId
 * (empty matches any), an optional pointer, and an animate flag.
 */
namespace GalsaNia.Quatatia.Modules.Tutorial
{
    public class TutorialActiveButton
    {
        public TutorialActiveButton(string id, string subId = "", PointerConfig pointer = null, bool animate = false)
        {
            Id = id;
            SubId = subId;
            Pointer = pointer;
            Animate = animate;
        }

        public string Id { get; private set; }

        public string SubId { get; private set; }

        public PointerConfig Pointer { get; private set; }

        public bool Animate { get; private set; }
    }
}
