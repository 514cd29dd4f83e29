using System.Collections.Generic;
using UnityEngine;

namespace JalraTra.Core.SceneManagement
{
	/// <summary>
	/// Contains settings pertaining to the management of game scenes at runtime.
	/// </summary>
	public class SceneManagementSettings : ScriptableObject
	{
		/// <summary>
		/// The first scene to load.
		/// </summary>
		[Tooltip("The first scene to load.")]
		public SceneLoader.SceneLoadDefinition FirstScene;

		/// <summary>
		/// The base scene name.
		/// </summary>
		[Tooltip("The base scene name.")]
		public string BaseSceneName = string.Empty;

		/// <summary>
		/// Scenes that will be loaded at all times.
		/// </summary>
		[Tooltip("Scenes that will be loaded at all times.")]
		public List<string> StaticScenes = new List<string>();

		/// <summary>
		/// Scenes that will ignore static loading.
		/// </summary>
		[Tooltip("Scenes that will ignore static loading.")]
		public List<string> ScenesToIgnoreStaticLoading = new List<string>();
	}
}
