// The start: a console program that plays the engine's part and nothing more. It makes scene 0's
// object (a GameObject with FirstLoadController, as the engine loads scene 0), runs the frame
// loop, prints each scene as it loads and what the game logs, calls the splash's SceneLoadTrigger
// once the splash has shown for its time (as the splash animation's event would), and ends once
// the title screen has run its Start and faded in, or after the number of frames given.
//
//   dotnet run --project host [data folder] [max frames]
using System;
using System.Collections.Generic;
using System.IO;
using JalraTra.Core.Common;
using JalraTra.Core.SceneManagement;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    const float SplashSeconds = 2f;

    public static int Main(string[] args)
    {
        string dataPath = args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "game-host-data");
        int maxFrames = args.Length > 1 ? int.Parse(args[1]) : 3600;

        Engine.Reset();
        Engine.DataPath = dataPath;
        Engine.LogToConsole = true;
        Engine.RethrowErrors = false;
        Console.WriteLine("Data: " + dataPath);

        GameObject first = new GameObject();
        first.name = "FirstLoadController";
        first.AddComponent<FirstLoadController>();

        HashSet<string> loaded = new HashSet<string>();
        float splashShown = -1f;
        for (int frame = 1; frame <= maxFrames; frame++)
        {
            Engine.Frame();
            for (int i = 0; i < SceneManager.sceneCount; i++)
            {
                Scene scene = SceneManager.GetSceneAt(i);
                if (scene.isLoaded && loaded.Add(scene.name)) Console.WriteLine("Scene loaded: " + scene.name + " (frame " + frame + ")");
            }
            loaded.RemoveWhere(n => !SceneManager.GetSceneByName(n).isLoaded);

            if (SceneManager.GetSceneByName("Splash").isLoaded && !SceneLoader.Instance.IsWorking)
            {
                if (splashShown < 0f) splashShown = Time.time;
                if (Time.time - splashShown >= SplashSeconds)
                {
                    SceneLoadTrigger trigger = UnityEngine.Object.FindObjectOfType<SceneLoadTrigger>();
                    if (trigger != null)
                    {
                        trigger.LoadScene();
                        splashShown = float.MaxValue;
                    }
                }
            }

            if (TitleReady())
            {
                Console.WriteLine("Title screen shown, music playing (frame " + frame + ").");
                return Engine.Errors.Count == 0 ? 0 : 1;
            }
        }
        Console.WriteLine("Stopped after " + maxFrames + " frames.");
        return Engine.Errors.Count == 0 ? 0 : 1;
    }

    static bool TitleReady()
    {
        if (!SceneManager.GetSceneByName("Title").isLoaded || UnityEngine.Object.FindObjectOfType<TitleController>() == null) return false;
        SFXController sfx = Singleton<SFXController>.Instance;
        FadeController fade = Singleton<FadeController>.Instance;
        return !fade.IsFading && sfx.Music.isPlaying && sfx.Music.clip == sfx.TitleMusic;
    }
}
