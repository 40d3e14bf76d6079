// Stand-in for the Spine runtime's SkeletonData (the runtime is not here): a skeleton's slots, its one
// skin ("default") and animations. The art files are not here, so the host declares what matters
// (AddSlot, AddAnimation with Animation.AddEvent); an animation it did not declare lasts one nominal
// second and raises no events.
using System.Collections.Generic;

namespace Spine
{
    public class SkeletonData
    {
        /// <summary>The length of an animation that the host did not declare.</summary>
        public const float NominalDuration = 1f;

        internal readonly List<SlotData> slots = new List<SlotData>();
        readonly List<Animation> animations = new List<Animation>();

        public SkeletonData()
        {
            DefaultSkin = new Skin("default");
        }

        /// <summary>The skin of the setup pose, named "default"; attachments not found in the skeleton's
        /// own skin are looked up here.</summary>
        public Skin DefaultSkin { get; private set; }

        /// <summary>The slot's index, or -1.</summary>
        public int FindSlotIndex(string slotName)
        {
            return slots.FindIndex(s => s.Name == slotName);
        }

        /// <summary>The default skin for its name, else null (the data has no other skin).</summary>
        public Skin FindSkin(string skinName)
        {
            return skinName == DefaultSkin.Name ? DefaultSkin : null;
        }

        /// <summary>The declared animation of that name, or null.</summary>
        public Animation FindAnimation(string animationName)
        {
            return animations.Find(a => a.name == animationName);
        }

        /// <summary>Host side: declares a slot (or finds the declared one) and, if given, the attachment it
        /// shows in the setup pose, which joins the default skin.</summary>
        public SlotData AddSlot(string slotName, string setupAttachment = null)
        {
            int index = FindSlotIndex(slotName);
            SlotData slot = index >= 0 ? slots[index] : new SlotData(slots.Count, slotName);
            if (index < 0) slots.Add(slot);
            if (setupAttachment != null)
            {
                slot.AttachmentName = setupAttachment;
                if (DefaultSkin.GetAttachment(slot.Index, setupAttachment) == null)
                    DefaultSkin.AddAttachment(slot.Index, setupAttachment, new Attachment(setupAttachment));
            }
            return slot;
        }

        /// <summary>Host side: declares an animation's length (replacing an earlier declaration of the
        /// name); chain Animation.AddEvent for the events it raises.</summary>
        public Animation AddAnimation(string animationName, float duration)
        {
            animations.RemoveAll(a => a.name == animationName);
            Animation animation = new Animation(animationName, duration);
            animations.Add(animation);
            return animation;
        }

        /// <summary>The animation to play under that name: the declared one, else one of the nominal length
        /// with no events, kept from then on.</summary>
        internal Animation AnimationToPlay(string animationName)
        {
            if (animationName == null) throw new System.ArgumentNullException("animationName");
            return FindAnimation(animationName) ?? AddAnimation(animationName, NominalDuration);
        }
    }
}
