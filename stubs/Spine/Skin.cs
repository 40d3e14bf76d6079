// Stand-in for the Spine runtime's Skin (the runtime is not here): the attachments a skin offers, kept
// per slot index and name.
using System.Collections.Generic;

namespace Spine
{
    public class Skin
    {
        struct Entry
        {
            internal int slotIndex;
            internal string name;
            internal Attachment attachment;
        }

        readonly List<Entry> entries = new List<Entry>();

        public Skin(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        /// <summary>Adds the attachment under that name for the slot, replacing one of the same name.</summary>
        public void AddAttachment(int slotIndex, string name, Attachment attachment)
        {
            entries.RemoveAll(e => e.slotIndex == slotIndex && e.name == name);
            entries.Add(new Entry { slotIndex = slotIndex, name = name, attachment = attachment });
        }

        /// <summary>The attachment of that name for the slot, or null.</summary>
        public Attachment GetAttachment(int slotIndex, string name)
        {
            foreach (Entry e in entries)
                if (e.slotIndex == slotIndex && e.name == name) return e.attachment;
            return null;
        }

        /// <summary>Adds every attachment the skin has for the slot to the list, in the order they were added.</summary>
        public void FindAttachmentsForSlot(int slotIndex, List<Attachment> attachments)
        {
            foreach (Entry e in entries)
                if (e.slotIndex == slotIndex) attachments.Add(e.attachment);
        }
    }
}
