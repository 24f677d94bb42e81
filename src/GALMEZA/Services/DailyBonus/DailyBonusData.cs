/*
 * The 7-day reward calendar, kept in PlayerPrefs. WeekDay counts the days taken this week (0..7);
 * a day can be taken once the game clock reaches the time stored for the next day. Taking a day
 * moves the week on and sets the next day to the next calendar day; a push can add a day or clear
 * the wait. The rewards are the ShopBalance rows whose ShopKey starts with DAILY_BONUS_<day>_.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace GALMEZA.Services.DailyBonus
{
    public static class DailyBonusData
    {
        const string WEEK_DAY_KEY = "DAILY_BONUS_WEEK_DAY";
        const string CURRENT_DAY_KEY = "DAILY_BONUS_DAY";
        const string NEXT_DAY_KEY = "DAILY_BONUS_NEXT";
        const string BALANCE_KEY = "DAILY_BONUS_";
        const int WEEK = 7;

        public static event Action OnShowStateChanged;

        /// <summary>Days taken in all.</summary>
        public static int CurrentDay
        {
            get { return PlayerPrefs.GetInt(CURRENT_DAY_KEY, 0); }
            private set { PlayerPrefs.SetInt(CURRENT_DAY_KEY, value); }
        }

        /// <summary>Days taken this week: after day 7 the next one taken is day 1 again.</summary>
        public static int WeekDay
        {
            get { return PlayerPrefs.GetInt(WEEK_DAY_KEY, 0); }
            private set { PlayerPrefs.SetInt(WEEK_DAY_KEY, value > WEEK ? (value - 1) % WEEK + 1 : value); }
        }

        static DateTime NextDayTime
        {
            get { return PlayerPrefs.HasKey(NEXT_DAY_KEY) ? DateTime.Parse(PlayerPrefs.GetString(NEXT_DAY_KEY)) : DateTime.MinValue; }
            set { PlayerPrefs.SetString(NEXT_DAY_KEY, value.ToString()); }
        }

        /// <summary>A day can be taken: the clock is known and has reached the next day.</summary>
        public static bool IsAvailable
        {
            get { return TimeManager.IsInited && TimeManager.CurrentDateTime >= NextDayTime; }
        }

        public static ShopBalance GetBalance(int day)
        {
            return DataBaseManager.BalanceDataBase.GetRecord<ShopBalance>(balance => balance.ShopKey != null && balance.ShopKey.StartsWith(BALANCE_KEY + day + "_"));
        }

        /// <summary>
        /// Takes the given number of days (1 after a claim): the week moves on and the next day
        /// comes with the next calendar day. With 0 the wait is cleared: a day can be taken now.
        /// </summary>
        public static void NextDay(int days)
        {
            if (days > 0)
            {
                WeekDay += days;
                CurrentDay += days;
                NextDayTime = TimeManager.CurrentDateTime.Date.AddDays(1);
            }
            else
            {
                NextDayTime = TimeManager.CurrentDateTime;
            }
            PlayerPrefs.Save();

            if (OnShowStateChanged != null)
                OnShowStateChanged();
            Show();
        }

        /// <summary>Moves the week on by the given days without a reward.</summary>
        public static void AddDay(int days)
        {
            WeekDay += days;
            CurrentDay += days;
            PlayerPrefs.Save();
        }

        /// <summary>Loads the DailyBonus scene once the clock is known and a day can be taken.</summary>
        public static void Show()
        {
            TimeManager.OnTimeInited -= Show;
            if (!TimeManager.IsInited)
            {
                TimeManager.OnTimeInited += Show;
                return;
            }

            if (IsAvailable && !SceneManager.GetSceneByName(Scenes.DAILY_BONUS).isLoaded)
                SceneManager.LoadSceneAsync(Scenes.DAILY_BONUS, LoadSceneMode.Additive);
        }
    }
}
