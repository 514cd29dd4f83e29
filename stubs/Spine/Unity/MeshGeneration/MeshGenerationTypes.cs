// Stand-in for spine-unity's mesh generation types that the ISubmeshSetMeshGenerator and
// ISubmeshedMeshGenerator interfaces name: MeshAndMaterials (a generated mesh with its
// materials), SubmeshInstruction and SubmeshedMeshInstruction. Nothing is drawn here, so the
// instructions carry nothing.
using UnityEngine;

namespace Spine.Unity.MeshGeneration {
	public class MeshAndMaterials {
	}

	public class SubmeshInstruction {
	}

	public class SubmeshedMeshInstruction {
	}
}
