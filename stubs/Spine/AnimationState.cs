// Stand-in for the Spine runtime's AnimationState, AnimationStateData and TrackEntry: named
// animations played on numbered tracks, advanced by Update(delta). Each entry's time grows by
// delta * the state's TimeScale * the entry's TimeScale, and the events come when their times do:
// - Start when an entry is set on its track;
// - End when it is replaced or cleared (before the new entry's Start);
// - Event for each EventTimeline event passed since the last Update, time in (last, now];
// - Complete each time a looping entry passes a multiple of its EndTime (loopCount = loops done),
//   or once when a non-looping entry reaches its EndTime (loopCount 1).
// Times are compared with a tolerance of Epsilon, so that 60 frames of 1/60 s, summed in floats,
// reach a 1 s end. A finished non-looping entry stays on its track, its time going on, until it
// is replaced or cleared. No pose is computed and mixing is not modelled: DefaultMix is kept but
// not used.
using System;

namespace Spine {
	public class AnimationStateData {
		public SkeletonData SkeletonData { get; private set; }
		/// <summary>Crossfade seconds between animations; kept, but the stand-in cuts at once.</summary>
		public float DefaultMix { get; set; }

		public AnimationStateData (SkeletonData skeletonData) {
			if (skeletonData == null) throw new ArgumentNullException("skeletonData");
			SkeletonData = skeletonData;
		}
	}

	public class TrackEntry {
		/// <summary>Tolerance of time comparisons: float sums of frame steps fall just short.</summary>
		internal const float Epsilon = 1e-5f;

		/// <summary>Seconds played, not wrapped at EndTime: a loop's time keeps growing.</summary>
		public float time;
		/// <summary>The animation's duration when the entry was set.</summary>
		public float endTime;
		/// <summary>time at the last Update; -1 before the first, so events at 0 fire.</summary>
		internal float lastTime = -1;
		float timeScale = 1;

		public Animation Animation { get; private set; }
		public bool Loop { get; private set; }

		public float Time { get { return time; } set { time = value; } }
		public float EndTime { get { return endTime; } set { endTime = value; } }
		public float TimeScale { get { return timeScale; } set { timeScale = value; } }

		internal TrackEntry (Animation animation, bool loop) {
			Animation = animation;
			Loop = loop;
			endTime = animation.Duration;
		}

		/// <summary>The events of the animation passed between from and to, pass by pass when looping.</summary>
		internal void CollectEvents (float from, float to, ExposedList<Event> events) {
			from += Epsilon;
			to += Epsilon;
			if (!Loop || endTime <= 0) {
				Collect(from, to, events);
				return;
			}
			int first = from < 0 ? 0 : (int)(from / endTime), last = (int)(to / endTime);
			for (int pass = first; pass <= last; pass++) {
				float start = pass == first ? from - pass * endTime : -1;
				float end = pass == last ? to - pass * endTime : endTime;
				Collect(start, end, events);
			}
		}

		void Collect (float from, float to, ExposedList<Event> events) {
			foreach (Timeline timeline in Animation.Timelines) {
				EventTimeline eventTimeline = timeline as EventTimeline;
				if (eventTimeline != null) eventTimeline.Apply(null, from, to, events, 1);
			}
		}

		/// <summary>The loop count to report as completed between from and to, or 0 for none.</summary>
		internal int Completed (float from, float to) {
			from += Epsilon;
			to += Epsilon;
			if (!Loop) return from < endTime && to >= endTime ? 1 : 0;
			if (endTime <= 0) return 0;
			int before = from < 0 ? 0 : (int)(from / endTime), after = (int)(to / endTime);
			return after > before ? after : 0;
		}

		public override string ToString () {
			return Animation.Name;
		}
	}

	public class AnimationState {
		public delegate void StartEndDelegate (AnimationState state, int trackIndex);
		public delegate void EventDelegate (AnimationState state, int trackIndex, Event e);
		public delegate void CompleteDelegate (AnimationState state, int trackIndex, int loopCount);

		public event StartEndDelegate Start;
		public event StartEndDelegate End;
		public event EventDelegate Event;
		public event CompleteDelegate Complete;

		readonly AnimationStateData data;
		readonly ExposedList<TrackEntry> tracks = new ExposedList<TrackEntry>();
		readonly ExposedList<Spine.Event> fired = new ExposedList<Spine.Event>();
		float timeScale = 1;

		public AnimationState (AnimationStateData data) {
			if (data == null) throw new ArgumentNullException("data");
			this.data = data;
		}

		public AnimationStateData Data { get { return data; } }
		/// <summary>Entries by track index; Items[i] is null where track i plays nothing.</summary>
		public ExposedList<TrackEntry> Tracks { get { return tracks; } }
		public float TimeScale { get { return timeScale; } set { timeScale = value; } }

		public TrackEntry GetCurrent (int trackIndex) {
			return trackIndex >= 0 && trackIndex < tracks.Count ? tracks.Items[trackIndex] : null;
		}

		/// <summary>Plays the named animation of the skeleton data; throws where the data has none of that name.</summary>
		public TrackEntry SetAnimation (int trackIndex, string animationName, bool loop) {
			Animation animation = data.SkeletonData.FindAnimation(animationName);
			if (animation == null) throw new ArgumentException("Animation not found: " + animationName, "animationName");
			return SetAnimation(trackIndex, animation, loop);
		}

		public TrackEntry SetAnimation (int trackIndex, Animation animation, bool loop) {
			if (animation == null) throw new ArgumentNullException("animation");
			ClearTrack(trackIndex);
			while (tracks.Count <= trackIndex)
				tracks.Add(null);
			TrackEntry entry = new TrackEntry(animation, loop);
			tracks.Items[trackIndex] = entry;
			if (Start != null) Start(this, trackIndex);
			return entry;
		}

		public void ClearTrack (int trackIndex) {
			TrackEntry current = GetCurrent(trackIndex);
			if (current == null) return;
			tracks.Items[trackIndex] = null;
			if (End != null) End(this, trackIndex);
		}

		public void ClearTracks () {
			for (int i = 0; i < tracks.Count; i++)
				ClearTrack(i);
			tracks.Clear();
		}

		public void Update (float delta) {
			delta *= timeScale;
			for (int i = 0; i < tracks.Count; i++) {
				TrackEntry entry = tracks.Items[i];
				if (entry == null) continue;
				float from = entry.lastTime;
				entry.time += delta * entry.TimeScale;
				float to = entry.time;
				entry.lastTime = to;

				fired.Clear();
				entry.CollectEvents(from, to, fired);
				Spine.Event[] events = new Spine.Event[fired.Count];
				Array.Copy(fired.Items, events, fired.Count);
				foreach (Spine.Event e in events) {
					// A handler may replace or clear the track; the old entry then says no more.
					if (GetCurrent(i) != entry) break;
					if (Event != null) Event(this, i, e);
				}
				if (GetCurrent(i) != entry) continue;
				int loopCount = entry.Completed(from, to);
				if (loopCount > 0 && Complete != null) Complete(this, i, loopCount);
			}
		}
	}
}
