/*
 * Shows a five-minute cooldown for a gold reward. Each frame it parses the stored DayGoldTimer
 * time and sets isCanAwardDayGold. It then writes either the fixed label or a minutes-and-seconds
 * countdown into text2 and calls the store's DayButtonYes.
 */
using System;
using JalraTra.Core.Common;
using TMPro;
using UnityEngine;

public class TextOpretion : MonoBehaviour
{
    public TextMeshProUGUI text1;
    public TextMeshProUGUI text2;
    public TextMeshProUGUI text3;
    public static TextOpretion instance;
    int minutes = 5;
    int hours;
    int seconds;
    public bool isCanAwardDayGold = true;
    void Awake()
    {
        instance = this;
    }
    // Use this for initialization
    void Start()
    {
        text1.text = "观看";
        text2.text = "观看";
        text3.text = "观看";
    }
    // Update is called once per frame
    void Update()
    {
        // With no stored time the flag keeps its value, which starts as true.
        if (PlayerPrefs.HasKey("DayGoldTimer"))
        {
            DateTime dayGoldTime = DateTime.Parse(PlayerPrefs.GetString("DayGoldTimer"));
            TimeSpan timeToNow = DateTime.Now - dayGoldTime;
            if (Math.Abs(timeToNow.TotalSeconds) >= 300)
            {
                isCanAwardDayGold = true;
                text2.text = "观看";
            }
            else
            {
                isCanAwardDayGold = false;
                // For example, 130 seconds elapsed gives 5 - (130/60 + 1) = 2 minutes and 60 - 10
                // = 50 seconds, shown as 2m50s.
                int minute = this.minutes - ((Convert.ToInt32(Math.Abs(timeToNow.TotalSeconds)) / 60) + 1);
                if (minute <= 0)
                {
                    minute = 0;
                }
                int s = 60 - Convert.ToInt32(Math.Abs(timeToNow.TotalSeconds)) % 60;
                if (s < 1)
                {
                    s = 60;
                }
                text2.text = minute.ToString() + "m" + s.ToString() + "s";
            }
        }
        Singleton<StoreController>.Instance.DayButtonYes();
    }
}
