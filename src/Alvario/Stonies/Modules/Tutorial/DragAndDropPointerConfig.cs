/*
 * Holds the icon name and the source and destination targets, each one given by id, sub-id and
 * type strings.
 */
namespace Alvario.Stonies.Modules.Tutorial
{
    public class DragAndDropPointerConfig
    {
        public string Icon { get; set; }
        public Target To;
        public Target From;

        public struct Target
        {
            public string Id;
            public string SubId;
            public string Type;
        }
    }
}
