/*
 * Drives a run of minigame scenes. Initialize picks and shuffles the scenes for the run type,
 * resets state and starts the first game. Each minigame then reports its result through NextGame,
 * which counts losses against three lives, ends daily challenges and logs analytics.
 * EndInterstitial loads the next scene and raises the difficulty every third game. Minigames read
 * difficulty, score and pause state from this singleton.
 */
using DG.Tweening;
using JalraTra.Core.Common;
using JalraTra.Core.SceneManagement;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;

public class GameSequenceController : Singleton<GameSequenceController> {
  public enum GameType {
    Normal,
    Playlist,
    DailyChallenge,
  }

  /// <summary>
  /// A Normal run draws 8 of these names at random.
  /// </summary>
  public static string[] Scenes = {
    "AirplaneScene", "BaconScene", "BalloonScene", "BearScene", 
    "Boomgates2Scene", "BoomgatesScene", "Botch2Scene",
    "Bungle2Scene", "ButtonScene", "Calamity2Scene",
    "Clod2Scene", "Dimwit2Scene", "Dippy2Scene", "Doofus2Scene",
    "Doomed2Scene", "DrugScene", "DryerScene", "FireScene",
    "GlueScene", "Hapless2Scene", "HotdogScene", "KidneyScene",
    "Lax2Scene", "MooseScene", "Ninny2Scene", "Numskull2Scene",
    "Numpty2Scene", "PillScene", "Pillock2Scene", "PiranhaScene",
    "PlatformScene", "PsychoScene", "PukeScene", "SpaceScene",
    "Stumble2Scene", "Stupe2Scene", "Toast2Scene", "ToastScene",
    "TrainJumpScene", "WaspScene", "WireScene", "Putz2Scene",
    "Dunce2Scene", "PirateClodScene", "PirateDippyScene",
    "PirateStupeScene","NinnyHalloweenScene","DimwitHalloweenScene",
    "HaplessHalloweenScene","DoofusHoliday2017Scene",
    "SantaHoliday2017Scene","BoneheadValentinesScene",
    "CalamityValentinesScene","MishapValentinesScene",
    "StumbleAustralianSummer2018","DummkopfAustralianSummer2018",
    "DoomedAustralianSummer2018","BotchEasterScene","LaxEasterScene",
    "NumptyEaster2018Scene"
  };

  public static string[] EasterScenes = {
    "BotchEasterScene","LaxEasterScene","NumptyEaster2018Scene"
  };

  public const int BASE_LIVES = 3;
  
  public int Difficulty {
    get { return _CurrentDifficulty; }
  }

  /// <summary>
  /// Three minus losses. GiveLife lowers the loss count, so a life given back raises this value
  /// again.
  /// </summary>
  public int LivesLeft {
    get {
      return BASE_LIVES - _GameLoseCount;
    }
  }

  public bool Paused {
    get { return _Paused; }
    // Forwards the flag to the active minigame, so SetActiveGame must have been called since the
    // last Reset.
    set {
      _Paused = value;
      _ActiveGame.OnPause(value);
    }
  }

  public bool DidWin {
    get { return _DidWin; }
  }

  public bool FasterShowing {
    get { return _FasterShowing; }
  }

  public string CurrentGame {
    get { return _CurrentMiniGame; }
  }

  public int Score {
    get { return _CurrentScore; }
    set { _CurrentScore = value; }
  }

  public GameType CurrentGameType {
    get { return _CurrentType; }
  }

  public bool DebugMode;
  public int SEQUENCE_LENGTH = 8;
  public Animation[] Fasters;

  [Header("Audio Clips")]
  public AudioClip[] GameLoopMUS;
  
  private string _CurrentMiniGame;
  private MiniGame _ActiveGame;
  private int _CurrentScore;
  private int _CurrentDifficulty;
  private List<string> _CurrentSequence = new List<string>();
  private int _GameCount;
  private int _GameLoseCount;
  private bool _Paused;
  private bool _FirstGame = true;
  private bool _DidWin;
  private bool _FasterShowing;
  private int _TotalGameCount;
  private GameType _CurrentType;

  /// <summary>
  /// Arms the one-shot extra-life ad offer. It is set while more than one life is left and cleared
  /// once the ad is offered on the last life.
  /// </summary>
  public bool isLastLive;

  public string AudioBank {
    get { return "audio/sfx/static"; }
  }
  public string MusicBank {
    get { return "audio/music"; }
  }

  public void Initialize(GameType type, string[] games = null, int difficulty = 0) {
    _CurrentType = type;
    List<string> gameList = null;
    switch (type) {
    case GameType.Playlist:
      if (GameSaveManager.Instance.AvailableScenes.Count > 0) {
        SEQUENCE_LENGTH = GameSaveManager.Instance.AvailableScenes.Count;
        gameList = new List<string>(GameSaveManager.Instance.AvailableScenes);
      }
      break;
    case GameType.Normal:
      SEQUENCE_LENGTH = 8;
      gameList = new List<string>(Scenes);
      break;
    case GameType.DailyChallenge:
      // A daily challenge plays exactly the given games, so games must be non-null for this type.
      SEQUENCE_LENGTH = games.Length;
      gameList = new List<string>(games);
      break;
    default:
      break;
    }

    // Scenes are removed at random until the list fits. A Normal run drops scenes one at a time
    // until 8 remain.
    while (gameList.Count > SEQUENCE_LENGTH) {
      int idx = Random.Range(0, gameList.Count);
      gameList.RemoveAt(idx);
    }

    // Shuffles by giving each scene a random sort key, and scenes with equal keys keep their
    // relative order.
    _CurrentSequence = gameList.OrderBy(a => Random.Range(0, gameList.Count)).ToList<string>();

    _TotalGameCount = 0;
    // Reset unloads the last run's score screen before the new one is requested, and runs before
    // difficulty is applied, so the difficulty argument is not cleared by it.
    Reset();
    SceneManager.LoadScene("ScoreScreen", LoadSceneMode.Additive);
    FadeController.Instance.FadeFromBlack(null);

    _CurrentDifficulty = difficulty;
    SFXController.Instance.PlayMusic(GameLoopMUS[0]);
    // The first game takes the same path as a win, and _FirstGame keeps the score screen from
    // showing before it.
    NextGame(true);
  }

  public void SetActiveGame(MiniGame game) {
    _ActiveGame = game;
  }

  public void GiveLife()
  {
    _GameLoseCount--;
  }

  public void EndInterstitial() {
    // _GameCount counts games within the current pass, because GetNextMiniGame sets it to 0 when
    // the list wraps. With 8 scenes the step-up comes at counts 3 and 6 and again at 0 on each new
    // pass. The first game and daily challenges never step up.
    if (_GameCount % 3 == 0 && (_DidWin || _GameLoseCount < BASE_LIVES) && (!_FirstGame && _CurrentType != GameType.DailyChallenge)) {
      _CurrentDifficulty = Mathf.Clamp(_CurrentDifficulty + 1, 0, 5);
      // At the top difficulty of 5 the scene loads without the faster cue, and later step-ups
      // leave the difficulty at 5.
      if (_CurrentDifficulty <= 4)
      {
        ScoreScreenController.Instance.CueFaster();
        SceneLoader.Instance.LoadScene(_CurrentMiniGame);
      }
      else
      {
        SceneLoader.Instance.LoadScene(_CurrentMiniGame);
      }
    } else {
      SceneLoader.Instance.LoadScene(_CurrentMiniGame);
    }

    _GameCount++;
    _TotalGameCount++;
  }

  public void NextGame(bool didWin) {
    StoreController.Instance.HideCoinCounter();
    
    _DidWin = didWin;

    string eventName;
    if (CurrentGameType == GameType.DailyChallenge) {
      // _GameCount goes up as each game loads, so it equals the sequence length only after the
      // last challenge game was played. Winning that game returns to the challenge screen.
      if (didWin && _GameCount >= _CurrentSequence.Count) {
        Reset();
        SFXController.Instance.StopAudio();
        TimerBarController.Instance.Stop();
        TimerBarController.Instance.Hide();
        PauseController.Instance.HidePauseButton();
        DailyChallengeController.WonLastChallenge = true;
        SceneLoader.Instance.LoadScene("DailyChallenges");
        return;
      } else if (!didWin) {
        Reset();
        SFXController.Instance.StopAudio();
        TimerBarController.Instance.Stop();
        TimerBarController.Instance.Hide();
        PauseController.Instance.HidePauseButton();
        DailyChallengeController.FailedLastChallenge = true;
        SceneLoader.Instance.LoadScene("DailyChallenges");
        return;
      }
    }

    if (!didWin) {
      _GameLoseCount++;
      eventName = $"UserFailGame";
      Analytics.CustomEvent(eventName, new Dictionary<string, object>{ { "game", CurrentGame }, { "difficulty", _CurrentDifficulty } });
    } else {
      eventName = $"UserWinGame";
      Analytics.CustomEvent(eventName, new Dictionary<string, object>{ { "game", CurrentGame }, { "difficulty", _CurrentDifficulty } });
    }

    // On game over neither the victory nor the failure clip plays, and the score screen shown
    // below takes over.
    if (_GameLoseCount >= BASE_LIVES) {
    } else if (didWin) {
      SFXController.Instance.PlayVictoryClip();
    } else {
      SFXController.Instance.PlayFailureClip();
    }

    if (_GameLoseCount >= BASE_LIVES) {
      var gameOverEventName = $"UserGameOver";
      Analytics.CustomEvent(gameOverEventName, new Dictionary<string, object>{ { "GameCount", _TotalGameCount}, { "Score", _CurrentScore } });
      ScoreScreenController.Instance.Show(true);
    } else {
      // After two losses LivesLeft is 1. If isLastLive was armed, the ad is offered once and the
      // flag is cleared. It is armed again only when lives climb back above 1.
      if (LivesLeft <= 1) {
        if (isLastLive) {
          ExtraLifeController.Instance.AdAvailable = true;
          isLastLive = false;
        }
      } else {
        isLastLive = true;
      }

      _CurrentMiniGame = GetNextMiniGame();

      if (!_FirstGame) {
        ScoreScreenController.Instance.Show(false);
        EndInterstitial();
      } else {
        EndInterstitial();
      }
      _FirstGame = false;
    }
  }

  private string GetNextMiniGame() {
    // Once every scene in the pass has been played, the same list is reshuffled and a new pass
    // starts.
    if (_GameCount >= _CurrentSequence.Count) {
      _CurrentSequence = _CurrentSequence.OrderBy(a => Random.Range(0, _CurrentSequence.Count)).ToList();
      _GameCount = 0;
    }

    return _CurrentSequence[_GameCount];
  }

  public void ShowFaster() {
    _FasterShowing = true;
    SFXController.Instance.StopAudio();
    SFXController.Instance.PlayFaster();
    // Needs a difficulty of at least 1. Difficulties 1 to 4 pick Fasters 0 to 3. Wait is given the
    // clip's length, and its callback starts the loop music for that difficulty.
    Fasters[(_CurrentDifficulty - 1) % 4].gameObject.SetActive(true);
    Fasters[(_CurrentDifficulty - 1) % 4].Play();
    Fasters[(_CurrentDifficulty - 1) % 4].clip.length.Wait(() => {
      _FasterShowing = false;
      Fasters[(_CurrentDifficulty - 1) % 4].gameObject.SetActive(false);
      SFXController.Instance.PlayMusic(GameLoopMUS[_CurrentDifficulty - 1]);
    });
  }

  public void StopFaster() {
    if(_FasterShowing) {
      // Kills tweens that target the Animation, hides it and clears the flag. When nothing is
      // showing, the call does nothing.
      DOTween.Kill(Fasters[(_CurrentDifficulty - 1) % 4]);
      Fasters[(_CurrentDifficulty - 1) % 4].gameObject.SetActive(false);
      _FasterShowing = false;
    }
  }

  /// <summary>
  /// Clears the per-run state but keeps the sequence, run type, total game count, isLastLive and
  /// SEQUENCE_LENGTH. It also unloads the additive score screen scene.
  /// </summary>
  public void Reset() {
    _CurrentDifficulty = 0;
    _CurrentMiniGame = null;
    _CurrentScore = 0;
    _ActiveGame = null;
    _Paused = false;
    _FirstGame = true;
    _DidWin = false;
    _GameCount = 0;
    _GameLoseCount = 0;
    TimerBarController.Instance.Stop();
    TimerBarController.Instance.Hide();
    PauseController.Instance.HidePauseButton();
    SceneManager.UnloadScene("ScoreScreen");
  }

  public void Quit() {
    Reset();
    SFXController.Instance.StopAudio();
    TimerBarController.Instance.Stop();
    TimerBarController.Instance.Hide();
    PauseController.Instance.HidePauseButton();
    SceneLoader.Instance.LoadScene("Main");
  }

  private void Update() {
    if (_ActiveGame == null)
      return;

    if (Input.GetKeyDown(KeyCode.Escape)) {
      if (_Paused) {
        PauseController.Instance.Hide();
      } else {
        PauseController.Instance.Show();
      }
    }
  }

  private void OnApplicationPause(bool paused) {
    // An app pause opens the pause menu unless no minigame is running or the score screen is
    // visible.
    if (_ActiveGame == null || (ScoreScreenController.Initialized && ScoreScreenController.Instance.IsVisible)) {
      return;
    }
    PauseController.Instance.Show();
  }

  private void OnAdAvailable() {
    ExtraLifeController.Instance.AdAvailable = true;
  }
}
