// Stand-in for the Spine runtime's Skeleton (the runtime is not here): the slots of one skeleton with
// the attachment each shows, its skin and its flip. A slot that src/ names exists: one the host did
// not declare is made on first lookup.
using System;
using System.Collections.Generic;
using Spine.Unity;

namespace Spine
{
    public class Skeleton
    {
        public Skin skin;
        public bool flipX;

        readonly List<Slot> slots = new List<Slot>();
        internal SkeletonAnimation owner;

        public Skeleton(SkeletonData data)
        {
            Data = data;
            Sync();
        }

        public SkeletonData Data { get; private set; }

        public bool FlipX
        {
            get { return flipX; }
            set { flipX = value; }
        }

        /// <summary>The slot of that name (declared now if the data had none).</summary>
        public Slot FindSlot(string slotName)
        {
            return slots[FindSlotIndex(slotName)];
        }

        /// <summary>The slot's index (declared now if the data had none).</summary>
        public int FindSlotIndex(string slotName)
        {
            int index = Data.FindSlotIndex(slotName);
            if (index < 0) index = Data.AddSlot(slotName).Index;
            Sync();
            return index;
        }

        // Gives the skeleton a slot for each slot of its data (which other skeletons of the same data
        // may have added to), showing its setup attachment.
        void Sync()
        {
            while (slots.Count < Data.slots.Count)
            {
                Slot slot = new Slot(Data.slots[slots.Count]);
                slots.Add(slot);
                if (slot.Data.AttachmentName != null) slot.attachment = GetAttachment(slot.Data.Index, slot.Data.AttachmentName);
            }
        }

        /// <summary>Throws as the runtime does when the data has no skin of that name.</summary>
        public void SetSkin(string skinName)
        {
            Skin found = Data.FindSkin(skinName);
            if (found == null) throw new ArgumentException("Skin not found: " + skinName, "skinName");
            SetSkin(found);
        }

        /// <summary>With no skin before, each slot shows its setup attachment from the new skin if it has it;
        /// the data has one skin, so setting it again changes nothing shown.</summary>
        public void SetSkin(Skin newSkin)
        {
            if (skin == null)
            {
                Sync();
                foreach (Slot slot in slots)
                {
                    string name = slot.Data.AttachmentName;
                    if (name == null) continue;
                    Attachment attachment = newSkin.GetAttachment(slot.Data.Index, name);
                    if (attachment != null) slot.attachment = attachment;
                }
            }
            skin = newSkin;
        }

        /// <summary>From the default skin (the data's one skin); null if it has none of that name.</summary>
        public Attachment GetAttachment(int slotIndex, string attachmentName)
        {
            return Data.DefaultSkin.GetAttachment(slotIndex, attachmentName);
        }

        /// <summary>Shows the named attachment in the slot, or clears it for null. The art is not here: an
        /// attachment no skin has yet joins the default skin under that name.</summary>
        public void SetAttachment(string slotName, string attachmentName)
        {
            Slot slot = FindSlot(slotName);
            if (attachmentName == null)
            {
                slot.attachment = null;
                return;
            }
            Attachment attachment = GetAttachment(slot.Data.Index, attachmentName);
            if (attachment == null)
            {
                attachment = new Attachment(attachmentName);
                Data.DefaultSkin.AddAttachment(slot.Data.Index, attachmentName, attachment);
            }
            slot.attachment = attachment;
        }
    }
}
