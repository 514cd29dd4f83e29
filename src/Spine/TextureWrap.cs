/*
 * Serializable texture wrap modes: mirrored repeat, clamp to edge, repeat.
 */
using System;

namespace Spine {
    [Serializable]
	public enum TextureWrap { MirroredRepeat, ClampToEdge, Repeat }
}
