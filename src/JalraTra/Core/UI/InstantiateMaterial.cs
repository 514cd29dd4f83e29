using UnityEngine;
using UnityEngine.UI;

namespace JalraTra.Core.UI
{
	/// <summary>
	/// This class is used for instantiating different image types for proper shader control.
	/// </summary>
	public class InstantiateMaterial : MonoBehaviour
	{
		/// <summary>
		/// Guards against cloning twice when Instantiate is also called by hand.
		/// </summary>
		bool _Instantiated;

		/// <summary>
		/// Start method.
		/// </summary>
		void Start()
		{
			Instantiate();
		}

		/// <summary>
		/// Instantiates the material.
		/// </summary>
		public void Instantiate()
		{
			if (!_Instantiated)
			{
				// Don't instantiate twice.
				_Instantiated = true;

				// Instantiate image material in a clone form.
				Image image = GetComponent<Image>();
				if (image && image.material)
				{
					// The clone is given only to this component, so shader changes here do not
					// reach other objects that share the original material.
					image.material = Instantiate(image.material);
				}

				// Instantiate text material in a clone form.
				Text text = GetComponent<Text>();
				if (text && text.material)
				{
					text.material = Instantiate(text.material);
				}

				// Instantiate Sprite material in a clone form.
				SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();
				if (spriteRenderer && spriteRenderer.sharedMaterial)
				{
					// Only instantiate if the game is playing. If it's in the Unity Editor, 
					// we actually want to directly modify this shared material value.
					if (Application.isPlaying)
					{
						// While playing, the renderer takes the clone as its own material.
						spriteRenderer.material = Instantiate(spriteRenderer.sharedMaterial);
					}
					else
					{
						// Outside play mode the clone is assigned as the shared material instead.
						spriteRenderer.sharedMaterial = Instantiate(spriteRenderer.sharedMaterial);
					}
				}
			}
		}
	}
}
