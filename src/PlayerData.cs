/*
 * Keeps the player's progress and settings in PlayerPrefs: unlock level, high and most recent
 * scores, current run, sound setting, a pledged flag and three title-screen badge flags. Unlocking
 * is driven by SetHighScore, which hands each finished score to CheckForUnlocks. That call raises
 * the level by one and sets badge flags, and no further unlock happens until SetHasSeenNewThings
 * clears them. Level 5 stands for a video rather than a character. A separate reader checks the
 * header of a binary SOL file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JalraTra.Core.Common;
using UnityEngine;
using UnityEngine.Analytics;
using JalraTra.Core.SceneManagement;
using System.IO;

public class PlayerData : Singleton<PlayerData>
{
    /// <summary>
    /// Requirement for the next level: Plays 1 means any finished game unlocks it; otherwise the
    /// score must reach Score.
    /// </summary>
    private struct Unlock
    {
        public int Plays;
        public int Score;

        public Unlock(int plays, int score)
        {
            Plays = plays;
            Score = score;
        }
    }

    // SOL CONSTANTS
    private const int SOL_HEADER_VERSION = 191;
    private const int SOL_PADDING = 0x00;
    private const int SOL_AMF0 = 0;
    private const int SOL_AMF3 = 3;
    private static byte[] SOL_HEADER_SIG = {0x54, 0x43, 0x53, 0x4F, 0x00, 0x04, 0x00, 0x00, 0x00, 0x00};

    private System.Diagnostics.Stopwatch _Stopwatch;

    public PlayerData()
    {

    }

    /// <summary>
    /// One name per character in unlock order (the video at level 5 takes none). GetCharacterAtLevel
    /// clamps into this range.
    /// </summary>
    public static string[] CharactersForLevel = { "当斯", "倒霉蛋", "皮洛克", "蠢蛋", "洗衣豆", "米什普", "气球豆", "迪皮", "笨小子", "拉克斯",
        "卡拉米迪", "沃克曼", "科尔", "笨脑袋", "波驰", "尼尼", "呆头", "迪姆维", "杜姆", "飞行豆" };

    protected override void Init()
    {
        // With no stored key the volume is left as it is, while GetSoundEnabled still reports
        // true.
        if (PlayerPrefs.HasKey("SoundEnabled"))
        {
            if (PlayerPrefs.GetInt("SoundEnabled") == 1)
            {
                ToggleSound(true);
            }
            else
            {
                ToggleSound(false);
            }
        }
    }

    private void OnApplicationFocus(bool focus)
    {
        if(focus)
        {
        }
    }

    private Unlock NextUnlock()
    {
        // Levels 0 and 1 unlock on any play. From level 2 the threshold is level × 200, e.g. level
        // 3 needs 600 and level 19 needs 3800.
        int level = GetUnlockLevel();
        if(level < 2)
        {
            return new Unlock(1, 0);
        }
        return new Unlock(0, level * 200);
    }

    private void CheckForUnlocks(int score)
    {
        // Skipped while a badge is unseen or at level 20 and above, so each unlock must be
        // acknowledged through SetHasSeenNewThings before the next one.
        if (GetHasNewThingsOnTitle() == false && GetGameIsComplete() == false)
        {
            Unlock next = NextUnlock();
            
            // Example: at level 2 a score of 400 unlocks level 3 and 399 does not; at level 0 or 1
            // any score unlocks.
            if(next.Plays == 1 || score >= next.Score)
            {
                PlayerPrefs.SetInt("UnlockLevel", GetUnlockLevel() + 1);
                PlayerPrefs.SetInt("NewThingsOnTitle", 1);

                // The level is read back after the write, so this tests the new level: reaching 5
                // flags the video, and any other level flags a character.
                if(GetUnlockLevel() == 5)
                {
                    PlayerPrefs.SetInt("NewVideoOnTitle", 1);
                }
                else
                {
                    PlayerPrefs.SetInt("NewCharacterOnTitle", 1);
                }



                int unlockLevel = GetUnlockLevel();
                Analytics.CustomEvent("Unlock", new Dictionary<string, object>
                        {
                            {"level", unlockLevel },
                        });
            }
        }

        // Saves on every call, even when nothing unlocked, which also persists the MostRecentScore
        // that SetHighScore wrote just before.
        PlayerPrefs.Save();
    }

    private string NextUnlockMessage()
    {
        int level = GetUnlockLevel();

        // Levels 0, 1 and 4 get fixed texts. Other levels below 20 show the threshold from
        // NextUnlock, e.g. level 7 shows 1400.
        switch(level)
        {
            case 0:
                return "玩游戏解锁更多蠢萌角色！";
            case 1:
                return "继续游戏解锁新角色！";
            case 4:
                return "玩游戏解锁更多蠢萌角色！";
        }

        if (level < 20)
        {
            return "超过 " + NextUnlock().Score + " 分解锁下个角色.";
        }
        else
        {
            if(GetGameIsComplete())
            {
                return "恭喜你!你的火车站已经坐满了人.";
            }
        }

         return String.Empty; 
    }

    public bool HasPledged()
    {
        if(PlayerPrefs.HasKey("hasPledged") == true)
        {
            return PlayerPrefs.GetInt("hasPledged") == 1;
        }
        return false;
    }

    public void SetPledged()
    {
        PlayerPrefs.SetInt("hasPledged", 1);
        PlayerPrefs.Save();
    }

    public void ResetProgress()
    {
        // Clears every PlayerPrefs key of the app, the sound setting included, not only progress.
        PlayerPrefs.DeleteAll();
    }

    /// <summary>
    /// Sets the global AudioListener volume to full or silent and stores 1 or 0. The value reaches
    /// disk only at a later PlayerPrefs.Save.
    /// </summary>
    public void ToggleSound(bool val)
    {
        if(val == true)
        {
            AudioListener.volume = 1f;
        }
        else
        {
            AudioListener.volume = 0f;
        }

        PlayerPrefs.SetInt("SoundEnabled", val == true ? 1 : 0);
    }

    public bool GetSoundEnabled()
    {
        if(!PlayerPrefs.HasKey("SoundEnabled"))
        {
            return true;
        }
        return PlayerPrefs.GetInt("SoundEnabled") == 1;
    }

    public int GetUnlockLevel()
    {
        if (PlayerPrefs.HasKey("UnlockLevel"))
        {
            return PlayerPrefs.GetInt("UnlockLevel");
        }
        return 0;
    }

    public void SetUnlockLevel(int lvl)
    {
        PlayerPrefs.SetInt("UnlockLevel", lvl);
    }

    public bool SetHighScore(int value)
    {
        PlayerPrefs.SetInt("MostRecentScore", value);
        // The unlock check runs before the comparison, so unlocks depend on this score itself,
        // whether or not it beats the high score.
        CheckForUnlocks(value);

        // The first score ever recorded counts as a new high score. Later ones must be strictly
        // greater, so a tie returns false.
        if (PlayerPrefs.HasKey("HighScore") == false)
        {
            PlayerPrefs.SetInt("HighScore", value);
            return true;
        }

        int oldScore = PlayerPrefs.GetInt("HighScore");
        if (value > oldScore)
        {
            PlayerPrefs.SetInt("HighScore", value);
            return true;
        }

        return false;
    }

    public int GetHighScore()
    {
        if (PlayerPrefs.HasKey("HighScore"))
        {
            return PlayerPrefs.GetInt("HighScore");
        }
        return 0;
    }

    public void SetCurrentRun(int run)
    {
        PlayerPrefs.SetInt("CurrentRun", run);
    }

    public int GetCurrentRun()
    {
        if (PlayerPrefs.HasKey("CurrentRun"))
        {
            return PlayerPrefs.GetInt("CurrentRun");
        }
        return 0;
    }

    public int GetMostRecentScore()
    {
        if (PlayerPrefs.HasKey("MostRecentScore"))
        {
            return PlayerPrefs.GetInt("MostRecentScore");
        }
        return 0;
    }

    public int CharactersUnlocked()
    {
        int lvl = GetUnlockLevel();
        // Levels 0 to 4 each add a character to the starting one (level 3 gives 4). Level 5 is the
        // video, so from there the count equals the level (level 6 gives 6).
        if(lvl > 4)
        {
            return lvl;
        }
        return 1 + lvl;
    }

    public string GetCharacterAtLevel(int lvl)
    {
        // Out-of-range levels are clamped, e.g. -1 gives the first entry and 25 the last.
        return CharactersForLevel[Mathf.Clamp(lvl, 0, CharactersForLevel.Length - 1)];
    }

    public bool GetVideoIsUnlocked()
    {
        return GetUnlockLevel() >= 5;
    }

    public bool GetGameIsComplete()
    {
        return GetUnlockLevel() >= 20;
    }

    public bool GetHasNewThingsOnTitle()
    {
        // A missing key, or any stored value other than 1, reads as false.
        int val = PlayerPrefs.HasKey("NewThingsOnTitle") ? (PlayerPrefs.GetInt("NewThingsOnTitle") == 1 ? 1 : 0) : 0;
        return val == 1;
    }

    public bool GetHasNewCharacterOnTitle()
    {
        int val = PlayerPrefs.HasKey("NewCharacterOnTitle") ? (PlayerPrefs.GetInt("NewCharacterOnTitle") == 1 ? 1 : 0) : 0;
        return val == 1;
    }

    public bool GetHasNewVideoOnTitle()
    {
        int val = PlayerPrefs.HasKey("NewVideoOnTitle") ? (PlayerPrefs.GetInt("NewVideoOnTitle") == 1 ? 1 : 0) : 0;
        return val == 1;
    }

    public string GetNextUnlockMessage(bool gameOver = false)
    {
        if(gameOver == false)
        {
            return NextUnlockMessage();
        }
        else
        {
            // On game over at level 4 the level moves straight to 5 without setting badge flags,
            // and the message is built for level 5, a threshold of 1000.
            if (GetUnlockLevel() == 4)
            {
                SetUnlockLevel(5);
                return NextUnlockMessage();
            }

            return NextUnlockMessage();
        }
    }

    public void SetHasSeenNewThings()
    {
        PlayerPrefs.SetInt("NewThingsOnTitle", 0);
        PlayerPrefs.SetInt("NewCharacterOnTitle", 0);
        PlayerPrefs.SetInt("NewVideoOnTitle", 0);
    }

    public Dictionary<string, object> ParseSOL()
    {
        FileStream file = new FileStream(@"C:\Users\someuser\Desktop\dwtd.sol", FileMode.Open);
        DecodeSOLStream(file);

        return null;
    }

    /// <summary>
    /// Reads in order: a 2-byte version, a 4-byte length, a 10-byte signature, a length-prefixed
    /// name, three padding bytes, one format byte, then length-prefixed strings up to the end. Any
    /// mismatch throws Exception. Disposing the BinaryReader also closes fs.
    /// </summary>
    private void DecodeSOLStream(FileStream fs)
    {
        using (BinaryReader br = new BinaryReader(fs))
        {
            // version
            int version = (br.ReadByte() << 8) | br.ReadByte();

            // Operands evaluate left to right, so the first byte read is the high byte of version.
            if (version != SOL_HEADER_VERSION)
            {
                throw new Exception("[SOL] Invalid SOL header");
            }

            // length
            byte[] length = br.ReadBytes(4);
            // The length field is big-endian, so on little-endian hosts its bytes are reversed
            // before BitConverter reads them.
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(length);
            }

            uint lengthVal = BitConverter.ToUInt32(length, 0);
            // Position is 6 here, so the stored length must equal the count of every byte after
            // the length field.
            uint actualLength = (uint)br.BaseStream.Length - (uint)br.BaseStream.Position;

            if (actualLength != lengthVal)
            {
                throw new Exception("[SOL] Header length does not match actual length");
            }

            // signature
            length = br.ReadBytes(10);
            bool validSignature = true;

            for (int i = 0; i < 10; i++)
            {
                if (length[i] != SOL_HEADER_SIG[i])
                {
                    validSignature = false;
                }
            }

            if (validSignature == false)
            {
                throw new Exception("[SOL] Header signature invalid");
            }

            // name
            string name = ReadStringHelper(br);

            // padding
            for(int i=0; i< 3; i++)
            {
                byte padding = br.ReadByte();
                if (padding != SOL_PADDING)
                {
                    throw new Exception("[SOL] Invalid padding");
                }
            }

            // format
            byte format = br.ReadByte();
            if (format != SOL_AMF3)
            {
                throw new Exception("[SOL] Not Dumb Ways");
            }


            // body
            while(br.BaseStream.Position < br.BaseStream.Length)
            {
                string word = ReadStringHelper(br);
            }
        }
    }

    private string ReadStringHelper(BinaryReader br)
    {
        // Strings are prefixed by a big-endian 16-bit length.
        uint stringLength = (uint)((br.ReadByte() << 8) | br.ReadByte());
        // ReadChars counts decoded characters in the reader's encoding, UTF-8 by default, rather
        // than bytes.
        return new String(br.ReadChars((int)stringLength));
    }
}
