using JalraTra.Core.Common;
using UnityEngine;

namespace JalraTra.Core.SceneManagement
{
	/// <summary>
	/// A utility class used to load scenes through the editor.
	/// </summary>
	public class SceneLoadTrigger : MonoBehaviour
	{
		/// <summary>
		/// The scene load definition.
		/// </summary>
		[SerializeField]
		private SceneLoader.SceneLoadDefinition _SceneLoadDefinition;
	
		/// <summary>
		/// Loads the scene described by the scene load definition.
		/// </summary>
		public void LoadScene()
		{
			// Calls made during a running transition are ignored by the loader.
			SceneLoader.Instance.LoadScene(_SceneLoadDefinition);
		}
	}
}
