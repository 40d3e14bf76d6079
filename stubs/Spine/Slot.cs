// Stand-in for the Spine runtime's Slot and SlotData (the runtime is not here): a named place of a
// skeleton that shows one attachment (or none).
namespace Spine
{
    public class SlotData
    {
        public SlotData(int index, string name)
        {
            Index = index;
            Name = name;
        }

        public int Index { get; private set; }
        public string Name { get; private set; }

        /// <summary>The attachment the slot shows in the setup pose, or null.</summary>
        public string AttachmentName { get; set; }
    }

    public class Slot
    {
        public Attachment attachment;

        public Slot(SlotData data)
        {
            Data = data;
        }

        public SlotData Data { get; private set; }

        public override string ToString()
        {
            return Data.Name;
        }
    }
}
