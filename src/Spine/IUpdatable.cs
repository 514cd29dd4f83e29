/*
 * Contract for objects that expose one parameterless Update step.
 */
namespace Spine {
	public interface IUpdatable {
		void Update ();
	}
}
