// Stand-in for spine-unity's mesh generation types that the ISubmeshSetMeshGenerator and
// ISubmeshedMeshGenerator interfaces name: MeshAndMaterials (a generated mesh with its
// materials), SubmeshInstruction and SubmeshedMeshInstruction. Nothing is drawn here, so they
// carry nothing.

namespace Spine.Unity.MeshGeneration {
	public class MeshAndMaterials {
	}

	public class SubmeshInstruction {
	}

	public class SubmeshedMeshInstruction {
	}
}
