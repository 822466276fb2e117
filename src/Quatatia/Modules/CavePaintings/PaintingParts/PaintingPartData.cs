/*
 * Runtime state of one painting part: its id, flags for being added, pending activation and
 * ignoring the not-added state, plus grid coordinates.
 */
namespace Quatatia.Modules.CavePaintings.PaintingParts
{
    public class PaintingPartData
    {
        public string PartId { get; set; }
        public bool AlreadyAdded { get; set; }
        public bool PendingActivation { get; set; }
        public bool IgnoreNotAdded { get; set; }

        private int _xPos;
        private int _yPos;

        /// <summary>
        /// Given only an id, a part counts as already added, not pending and not ignoring;
        /// VOPaintingConverter relies on these defaults.
        /// </summary>
        public PaintingPartData(string partId, bool alreadyAdded = true, bool pendingActivation = false, bool ignoreNotAdded = false)
        {
            PartId = partId;
            AlreadyAdded = alreadyAdded;
            PendingActivation = pendingActivation;
            IgnoreNotAdded = ignoreNotAdded;
        }

        /// <summary>
        /// X and Y stay 0 until this is called and can only be changed here.
        /// </summary>
        public void SetCoordinates(int x, int y)
        {
            _xPos = x;
            _yPos = y;
        }

        public int X
        {
            get{ return _xPos; }
        }

        public int Y
        {
            get { return _yPos; }
        }
    }
}
