/*
 * Rotate mode options: tangent, chain, or chain with scale.
 */
namespace Spine {
	public enum RotateMode { Tangent, Chain, ChainScale }
}
