/*
 * Spacing mode options: by length, by fixed value, or by percentage.
 */
namespace Spine {
	public enum SpacingMode { Length, Fixed, Percent }
}
