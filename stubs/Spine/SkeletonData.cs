// Stand-in for the Spine runtime's SkeletonData and SlotData: the setup data of a skeleton, with
// its slots (by name, in order) and its animations. The skeleton files are missing art, so every
// SkeletonData is a blank one (what a blank SkeletonDataAsset gives): it starts with no slots and
// no animations and answers every name asked: FindAnimation of any name gives a placeholder
// animation of the asset's placeholder length with no timelines (so no events), made once per
// name, and Skeleton.FindSlot / FindSlotIndex of any name add a slot of that name, empty. Where
// the game waits on an animation's event or end, the scene table gives that placeholder the
// length and events the art would hold (Hold).
using System;

namespace Spine {
	public class SlotData {
		public string name;

		public SlotData (int index, string name) {
			if (name == null) throw new ArgumentNullException("name");
			Index = index;
			this.name = name;
		}

		public int Index { get; private set; }
		public string Name { get { return name; } }

		public override string ToString () {
			return name;
		}
	}

	public class SkeletonData {
		public ExposedList<SlotData> slots = new ExposedList<SlotData>();
		/// <summary>Identifies the skeleton data; the game keys its attachment caches by it.</summary>
		public string hash = string.Empty;
		readonly ExposedList<Animation> animations = new ExposedList<Animation>();
		readonly float blankDuration;

		/// <summary>A blank one, whose placeholder animations last blankAnimationDuration seconds.</summary>
		internal SkeletonData (float blankAnimationDuration) {
			blankDuration = blankAnimationDuration;
			hash = "blank";
		}

		public ExposedList<SlotData> Slots { get { return slots; } }
		public ExposedList<Animation> Animations { get { return animations; } }

		/// <summary>The animation of that name, made as a placeholder the first time it is asked.</summary>
		public Animation FindAnimation (string animationName) {
			if (animationName == null) throw new ArgumentNullException("animationName");
			foreach (Animation animation in animations)
				if (animation.Name == animationName) return animation;
			Animation placeholder = new Animation(animationName, new ExposedList<Timeline>(), blankDuration);
			animations.Add(placeholder);
			return placeholder;
		}

		/// <summary>
		/// What the missing skeleton file holds for one animation that the game waits on: its
		/// length and its named events at their times (the scene table gives it, as the art would).
		/// </summary>
		internal void Hold (string animationName, float duration, params (string name, float time)[] events) {
			Animation animation = FindAnimation(animationName);
			animation.Duration = duration;
			animation.Timelines.Clear();
			Event[] fired = new Event[events.Length];
			for (int i = 0; i < events.Length; i++)
				fired[i] = new Event(events[i].time, new EventData(events[i].name));
			animation.Timelines.Add(new EventTimeline(fired));
		}

		internal SlotData AddSlot (string slotName) {
			SlotData slotData = new SlotData(slots.Count, slotName);
			slots.Add(slotData);
			return slotData;
		}
	}
}
