/*
 * Text element contract: shared material, canvas rebuild, and instance id.
 */
using UnityEngine;

namespace TMPro
{
    public interface ITextElement
    {
        Material sharedMaterial { get; }

        void Rebuild(UnityEngine.UI.CanvasUpdate update);

        int GetInstanceID();
    }
}
