// Stand-in for the Spine runtime's Event and EventData: an event that an animation's EventTimeline
// fires when its time comes, carrying its data (whose Name says which event it is) and a string.

namespace Spine {
	public class EventData {
		public string Name { get; private set; }

		internal EventData (string name) {
			Name = name;
		}

		public override string ToString () {
			return Name;
		}
	}

	public class Event {
		public EventData Data { get; private set; }
		/// <summary>Seconds from the start of the animation.</summary>
		public float Time { get; private set; }
		public string String { get; set; }

		internal Event (float time, EventData data) {
			Time = time;
			Data = data;
		}

		public override string ToString () {
			return Data.Name;
		}
	}
}
