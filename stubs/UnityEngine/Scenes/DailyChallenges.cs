// Part of the scene table stand-in (SceneTable.cs): what the DailyChallenges scene holds beyond its
// blanks: the challenge data it parses, its five stations (nodes) with their buttons, the bean
// image in the prefab a station shows per game, the success and win popups, and the popups closed.
using System.Linq;

namespace UnityEngine
{
    internal static partial class SceneTable
    {
        /// <summary>The daily challenges: the shipped data, five stations, the popups closed.</summary>
        static void DailyChallengesScene(DailyChallengeController daily)
        {
            daily.ChallengeManifest = Data("DailyChallengeManifest.json");
            Object.DestroyImmediate(daily.Nodes[0].gameObject);
            daily.Nodes = Enumerable.Range(0, 5).Select(i => Child<DailyChallengeNode>(daily, "Station " + i)).ToArray();
            for (int i = 0; i < daily.Nodes.Length; i++)
            {
                DailyChallengeNode node = daily.Nodes[i];
                node.Index = i;
                node.GetComponent<UI.Button>().onClick.AddListener(node.StartChallenge);
                Hidden(node.Completed, node.Failed);
            }
            Child<UI.Image>(daily.PlatformBeanPrefab.transform, "Image - Bean");
            daily.WinPopup.AddComponent<DailyChallengeWinPopup>();
            Hidden(daily.ProgressPopup.AddComponent<DailyChallengeSuccessPopup>().Nodes);
            Hidden(daily.FailedPopup, daily.FailedPopupVideoButton, daily.ProgressPopup, daily.WinPopup, daily.IntroPopup);
        }
    }
}
