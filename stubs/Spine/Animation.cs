// Stand-in for the Spine runtime's Animation and the two timelines the game reads: EventTimeline
// (the events an animation fires, each at its time) and DeformTimeline (a mesh deform keyed to an
// attachment). No pose is computed, so only an EventTimeline does anything when applied.
using System;

namespace Spine {
	public class Animation {
		public string Name { get; private set; }
		public ExposedList<Timeline> Timelines { get; private set; }
		/// <summary>Length in seconds: a track's EndTime, where a loop ends.</summary>
		public float Duration { get; set; }

		public Animation (string name, ExposedList<Timeline> timelines, float duration) {
			if (name == null) throw new ArgumentNullException("name");
			Name = name;
			Timelines = timelines ?? new ExposedList<Timeline>();
			Duration = duration;
		}

		public override string ToString () {
			return Name;
		}
	}

	public class EventTimeline : Timeline {
		/// <summary>The events, in order of time.</summary>
		public Event[] Events { get; private set; }

		internal EventTimeline (Event[] events) {
			Events = events;
		}

		/// <summary>Adds the events after lastTime up to and including time.</summary>
		public void Apply (Skeleton skeleton, float lastTime, float time, ExposedList<Event> firedEvents, float alpha) {
			if (firedEvents == null) return;
			foreach (Event e in Events)
				if (e.Time > lastTime && e.Time <= time) firedEvents.Add(e);
		}
	}

	public class DeformTimeline : Timeline {
		/// <summary>The attachment the deform is keyed to; the game points it at a replacement mesh.</summary>
		public VertexAttachment attachment;

		/// <summary>Nothing is drawn, so there is no mesh to deform.</summary>
		public void Apply (Skeleton skeleton, float lastTime, float time, ExposedList<Event> firedEvents, float alpha) {
		}
	}
}
