using JalraTra.Core.Common;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace JalraTra.Core.SceneManagement
{
	/// <summary>
	/// Handles the management of game and UI scenes.
	/// </summary>
	[RequireComponent(typeof(LoadingController))]
	public class SceneLoader : Singleton<SceneLoader>
	{
		/// <summary>
		/// An event definition for a basic delegate.
		/// </summary>
		public delegate void BasicDelegate();

		/// <summary>
		/// The different states of the scene loader.
		/// </summary>
		public enum State
		{
			/// <summary>
			/// The loader isn't currently loading anything.
			/// </summary>
			Idle,

			/// <summary>
			/// The loader is currently loading a new scene.
			/// </summary>
			Loading,

			/// <summary>
			/// The loader is currently activating a new scene.
			/// </summary>
			Activating
		}

		/// <summary>
		/// Contains information about a scene and how to load it.
		/// </summary>
		[System.Serializable]
		public class SceneLoadDefinition
		{
			/// <summary>
			/// Contains a single key value pair of a load parameter.
			/// </summary>
			[System.Serializable]
			public class LoadParameter
			{
				/// <summary>
				/// The key of this parameter. Used when finding.
				/// </summary>
				public string Key;

				/// <summary>
				/// The value of this parameter.
				/// </summary>
				public string Value;

				/// <summary>
				/// Creates a new instance of a load parameter with a key and value.
				/// </summary>
				/// <param name="key"></param>
				/// <param name="value"></param>
				public LoadParameter(string key, string value)
				{
					Key = key;
					Value = value;
				}
			}

			/// <summary>
			/// Whether or not to add the previous scene to the scene stack.
			/// </summary>
			[Tooltip("Whether or not to add the previous scene to the scene stack.")]
			public bool StackPreviousScene;

			/// <summary>
			/// The name of the scene.
			/// </summary>
			[Tooltip("The name of the scene.")]
			public string SceneName = string.Empty;

			/// <summary>
			/// Parameters that are set when the scene is loaded.
			/// </summary>
			[Tooltip("Parameters that are set when the scene is loaded.")]
			public List<LoadParameter> LoadParameters = new List<LoadParameter>();

			/// <summary>
			/// A list of asset bundle names to be preloaded before loading the scene.
			/// </summary>
			[Tooltip("A list of asset bundle names to be preloaded before loading the scene.")]
			public List<string> PreloadedAssetBundleNames = new List<string>();

			/// <summary>
			/// Whether or not to show the loading screen for this scene. If the loading screen isn't being shown, 
			/// the previous scene will be unloaded after.
			/// </summary>
			[Tooltip("Whether or not to show the loading screen for this scene. If the loading screen isn't being shown, the previous scene will be unloaded after.")]
			public bool ShowLoadingScreen = true;

			/// <summary>
			/// Creates a new instance of SceneLoadDefinition.
			/// </summary>
			public SceneLoadDefinition() : 
				this(string.Empty)
			{

			}

			/// <summary>
			/// Creates a new instance of SceneLoadDefinition with a scene name.
			/// </summary>
			/// <param name="sceneName"></param>
			public SceneLoadDefinition(string sceneName)
			{
				SceneName = sceneName;
			}
		}

		/// <summary>
		/// The input module of the Unity Event System.
		/// </summary>
		public StandaloneInputModule InputModule;

		/// <summary>
		/// A delegate called when a scene unloads.
		/// </summary>
		public BasicDelegate OnSceneUnloaded = () => { };

		/// <summary>
		/// A delegate called when a new scene has completely loaded.
		/// </summary>
		public BasicDelegate OnSceneLoaded = () => { };

		/// <summary>
		/// The current scene load definition.
		/// </summary>
		public SceneLoadDefinition CurrentScene
		{
			get;
			private set;
		}

		/// <summary>
		/// The current state of the scene loader.
		/// </summary>
		public State CurrentState
		{
			get;
			private set;
		}

		/// <summary>
		/// Whether or not the scene loader is currently in the process of loading a new scene.
		/// </summary>
		public bool IsWorking
		{
			get { return CurrentState != State.Idle; }
		}

		/// <summary>
		/// Whether or not the loader has any scenes in its stack.
		/// </summary>
		public bool HasStackedScenes
		{
			get { return _SceneStack.Count > 0; }
		}

		/// <summary>
		/// Incremented through AddToLoading and decremented through RemoveFromLoading;
		/// CompleteSceneTransition waits until this is back at zero before returning input, so
		/// every add needs a matching remove or the loader stays in Activating.
		/// </summary>
		private int _LoadingCount;
		private List<string> _StaticSceneNames = new List<string>();
		/// <summary>
		/// The top holds the most recently left scene; LoadPreviousScene pops it and reloads it
		/// with stacking turned off, so going back does not push the scene being left.
		/// </summary>
		private Stack<SceneLoadDefinition> _SceneStack = new Stack<SceneLoadDefinition>();
		private string _BaseSceneName;

		/// <summary>
		/// Sets the orientation settings of the game.
		/// </summary>
		protected override void Init()
		{
			base.Init();

			// Screen Settings.
			Screen.autorotateToLandscapeLeft = true;
			Screen.autorotateToLandscapeRight = false;
			Screen.autorotateToPortrait = false;
			Screen.autorotateToPortraitUpsideDown = false;
			Screen.orientation = ScreenOrientation.LandscapeLeft;
			Application.targetFrameRate = 60;

			// Set our static scenes and the first scene to load.
			SceneManagementSettings settings = Resources.Load<SceneManagementSettings>("PRSceneManagementSettings");

			// Without the settings asset there is no base scene, no static scenes and no first
			// scene, so nothing loads until LoadScene is called from elsewhere.
			if (settings != null)
			{
				// Save base scene name.
				_BaseSceneName = settings.BaseSceneName;

				// Save static scene names.
				_StaticSceneNames.AddRange(settings.StaticScenes);

				// Start loading first scene.
				if (!string.IsNullOrEmpty(settings.FirstScene.SceneName))
				{
					// This starts a coroutine that runs ahead of the rest of Init; the static and
					// base names set above must already be saved for it to read.
					LoadScene(settings.FirstScene);
				}
			}
		}

		/// <summary>
		/// Loads a new scene by name.
		/// </summary>
		/// <param name="sceneName"></param>
		public void LoadScene(string sceneName)
		{
			StartCoroutine(LoadSceneInternal(new SceneLoader.SceneLoadDefinition(sceneName)));
		}

		/// <summary>
		/// Loads a new scene with a given scene load definition.
		/// </summary>
		/// <param name="sceneLoadDefinition"></param>
		public void LoadScene(SceneLoadDefinition sceneLoadDefinition)
		{
			StartCoroutine(LoadSceneInternal(sceneLoadDefinition));
		}

		/// <summary>
		/// Clears the scene stack.
		/// </summary>
		public void ClearSceneStack()
		{
			_SceneStack.Clear();
		}

		/// <summary>
		/// Loads the previous scene on the scene stack.
		/// </summary>
		public void LoadPreviousScene()
		{
			// If we are currently working, or we don't have any scenes
			// on the stack, exit.
			if (IsWorking || _SceneStack.Count <= 0)
			{
				// A call made during a transition is dropped rather than queued, and the stack is
				// left untouched.
				return;
			}

			// Get the last scene, set it so it doesn't stack, and start loading.
			SceneLoadDefinition sceneLoadDefinition = _SceneStack.Pop();
			// Changing this flag on the popped definition keeps going back from pushing the scene
			// just left.
			sceneLoadDefinition.StackPreviousScene = false;
			LoadScene(sceneLoadDefinition);
		}

		/// <summary>
		/// Pops N number of scenes from the stack.
		/// </summary>
		/// <param name="scenesToPop"></param>
		public void PopScene(int scenesToPop)
		{
			// Popping stops when the stack is empty, so a count larger than the stack, or zero or
			// less, never throws.
			while (_SceneStack.Count > 0 && scenesToPop > 0)
			{
				_SceneStack.Pop();
				scenesToPop--;
			}
		}

		/// <summary>
		/// Increments the loading counter.
		/// </summary>
		public void AddToLoading()
		{
			_LoadingCount++;
		}

		/// <summary>
		/// Decrements the loading counter.
		/// </summary>
		public void RemoveFromLoading()
		{
			if (_LoadingCount > 0)
			{
				_LoadingCount--;
			}
			else
			{
				UnityEngine.Debug.LogWarning("SceneManager::RemoveFromLoading(void): LoadingCount being lowered below 0.");
			}
		}

		/// <summary>
		/// Finds a single load parameter by name. Null if not found.
		/// </summary>
		/// <param name="parameterName"></param>
		/// <returns></returns>
		public string FindLoadParameter(string parameterName)
		{
			// Find our key/value and return the value of that key.
			SceneLoader.SceneLoadDefinition.LoadParameter match = CurrentScene.LoadParameters.Find(x => x.Key.Equals(parameterName));

			// Return null if we didn't find any parameter.
			if (match == null)
			{
				return null;
			}

			return match.Value;
		}

		/// <summary>
		/// Loads a new scene. Takes other scenes into account while loading. Also sends out delegate messages to show
		/// that a new scene has loaded (and an old one unloaded).
		/// </summary>
		/// <param name="sceneLoadDefinition"></param>
		/// <returns></returns>
		public IEnumerator LoadSceneInternal(SceneLoadDefinition sceneLoadDefinition)
		{
			// Don't do anything if we're currently doing things.
			if (IsWorking)
			{
				// A request made while another load is running is dropped, not queued, so callers
				// must check IsWorking if the load has to happen.
				yield break;
			}
			CurrentState = State.Loading;

			// Toggle off the event system, so we can't click buttons.
			ToggleEventSystem(false);

			// Push the previous scene onto the scene stack.
			if (sceneLoadDefinition.StackPreviousScene && CurrentScene != null)
			{
				// On the very first load CurrentScene is still null, and there is nothing to stack.
				_SceneStack.Push(CurrentScene);
			}

			// Save our current scene.
			CurrentScene = sceneLoadDefinition;

			// Load our static scenes.
			for (int i = 0; i < _StaticSceneNames.Count; ++i)
			{
				string staticSceneName = _StaticSceneNames[i];
				// Static scenes load one at a time and only if missing, so they stay loaded across
				// every transition and are never loaded twice.
				if (!SceneManager.GetSceneByName(staticSceneName).isLoaded)
				{
					AsyncOperation loadAsyncSceneOperation = SceneManager.LoadSceneAsync(staticSceneName, LoadSceneMode.Additive);
					while (!loadAsyncSceneOperation.isDone)
					{
						yield return null;
					}
				}
			}

			// Start loading... Show the loading screen first.
			if (sceneLoadDefinition.ShowLoadingScreen)
			{
				yield return GetComponent<LoadingController>().CreateLoadingScreen();
				GetComponent<LoadingController>().ToggleLoadingScreen(true);
				// Unload all the scenes that aren't static or don't match our base name.
				yield return UnloadSceneInternal(true);
			}

			// Complete the scene transition.
			yield return CompleteSceneTransition();

			// Without the loading screen the old scenes were kept through the load; unload them after.
			if (!sceneLoadDefinition.ShowLoadingScreen)
			{
				yield return UnloadSceneInternal(false);
			}

			yield break;
		}

		/// <summary>
		/// Unloads all the currently loaded scenes. If 'unloadCurrentScene' is false, the current scene is kept,
		/// otherwise it will be unloaded too.
		/// </summary>
		/// <param name="unloadCurrentScene"></param>
		/// <returns></returns>
		IEnumerator UnloadSceneInternal(bool unloadCurrentScene)
		{
			// The count and indices are read again on each pass while scenes are unloaded by the
			// same loop; an unload shifts the later scenes down one index, so the index steps back.
			for (int i = 0; i < SceneManager.sceneCount; ++i)
			{
				// Grab the scene at our current index.
				Scene scene = SceneManager.GetSceneAt(i);
				if (!scene.isLoaded)
				{
					continue;
				}

				// If we aren't unloading the current scene, skip unloading scene if this is the current scene.
				if (!unloadCurrentScene && CurrentScene.SceneName.Equals(scene.name))
				{
					continue;
				}

				// Check the scene name. We don't want to unload the base scene, static scenes or the score screen.
				if (!scene.name.Equals(_BaseSceneName) && 
					!_StaticSceneNames.Contains(scene.name) && 
					!scene.name.Equals("ScoreScreen"))
				{
					// The scene named "ScoreScreen" is always kept, along with the base and static
					// scenes.
					yield return SceneManager.UnloadSceneAsync(scene.name);
					--i;
				}
			}

			// Scenes were all unloaded.
			OnSceneUnloaded();

			// Waiting one frame before UnloadUnusedAssets lets the unloaded scenes' objects be
			// released so their assets are seen as unused.
			yield return null;

			Resources.UnloadUnusedAssets();

			yield break;
		}

		/// <summary>
		/// Completes the scene transition between the old scene and the new one.
		/// </summary>
		IEnumerator CompleteSceneTransition()
		{
			// Load the new scene.
			AsyncOperation loadAsyncSceneOperation = SceneManager.LoadSceneAsync(CurrentScene.SceneName, LoadSceneMode.Additive);
			while (!loadAsyncSceneOperation.isDone)
			{
				yield return null;
			}

			// Scene is loaded, but not activated completely.
			CurrentState = State.Activating;

			// SetActiveScene below needs the new scene to be fully loaded, which is why it follows
			// the wait.
			yield return null;

			// Unload unused assets.
			Resources.UnloadUnusedAssets();

			// Set the active scene.
			SceneManager.SetActiveScene(SceneManager.GetSceneByName(CurrentScene.SceneName));

			// Wait until the scene is 100% loaded and good to go.
			while (_LoadingCount > 0)
			{
				yield return null;
			}

			// Hide the loading screen.
			yield return GetComponent<LoadingController>().FinishLoadingScreen();

			// Toggle the event system back on, so we can interact again.
			ToggleEventSystem(true);
			// State returns to Idle before OnSceneLoaded fires, so a handler can start another
			// load straight away.
			CurrentState = State.Idle;

			// Send an event out saying we've fully loaded.
			OnSceneLoaded();
		}

		/// <summary>
		/// Helper method for toggling the event system and the input module.
		/// </summary>
		/// <param name="toggle"></param>
		void ToggleEventSystem(bool toggle)
		{
			// Both flags are set together so the module neither handles input nor is kept active
			// while a transition runs.
			InputModule.enabled = toggle;
			InputModule.forceModuleActive = toggle;
		}
	}
}
