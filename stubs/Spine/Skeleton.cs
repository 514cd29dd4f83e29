// Stand-in for the Spine runtime's Skeleton and Slot: a skeleton made from SkeletonData holds one
// Slot per slot of the data, each with its colour and its current attachment, and a colour of its
// own. It has no bones and draws nothing, so setting up or updating its bones does nothing. Slots
// are found by name; a blank SkeletonData adds a slot for any name asked (see SkeletonData).
using System;

namespace Spine {
	public class Slot {
		public SlotData data;
		public float r = 1, g = 1, b = 1, a = 1;
		public Attachment attachment;

		public Slot (SlotData data) {
			if (data == null) throw new ArgumentNullException("data");
			this.data = data;
		}

		public SlotData Data { get { return data; } }
		public float A { get { return a; } set { a = value; } }

		public override string ToString () {
			return data.name;
		}
	}

	public class Skeleton {
		public SkeletonData data;
		public ExposedList<Slot> slots = new ExposedList<Slot>();
		public bool flipX;
		float r = 1, g = 1, b = 1, a = 1;

		public Skeleton (SkeletonData data) {
			if (data == null) throw new ArgumentNullException("data");
			this.data = data;
			AddNewSlots();
		}

		public ExposedList<Slot> Slots { get { return slots; } }
		public float R { get { return r; } set { r = value; } }
		public float G { get { return g; } set { g = value; } }
		public float B { get { return b; } set { b = value; } }
		public float A { get { return a; } set { a = value; } }

		/// <summary>The slot of that name, added to the (blank) data the first time it is asked.</summary>
		public Slot FindSlot (string slotName) {
			int index = FindSlotIndex(slotName);
			return slots.Items[index];
		}

		/// <summary>The index of the slot of that name in slots, added to the (blank) data the first time it is asked.</summary>
		public int FindSlotIndex (string slotName) {
			if (slotName == null) throw new ArgumentNullException("slotName");
			AddNewSlots();
			for (int i = 0; i < slots.Count; i++)
				if (slots.Items[i].data.name == slotName) return i;
			data.AddSlot(slotName);
			AddNewSlots();
			return slots.Count - 1;
		}

		/// <summary>There are no bones to pose.</summary>
		public void SetBonesToSetupPose () {
		}

		/// <summary>There are no bones to transform.</summary>
		public void UpdateWorldTransform () {
		}

		/// <summary>Makes a slot, empty, for each slot the data has gained.</summary>
		void AddNewSlots () {
			for (int i = slots.Count; i < data.slots.Count; i++)
				slots.Add(new Slot(data.slots.Items[i]));
		}
	}
}
