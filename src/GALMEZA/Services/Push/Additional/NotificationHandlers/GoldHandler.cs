/*
 * Applies daily-bonus changes requested by the data keys of a remote push. A clr key calls
 * DailyBonusData.NextDay(0), and a day key calls AddDay(1) followed by NextDay(0).
 */
using GALMEZA.Services.DailyBonus;
using GALMEZA.Services.Push.Data;
using UnityEngine;

namespace GALMEZA.Services.Push.Additional.NotificationHandlers
{
    public class GoldHandler : INotificationHandler
    {
        const string GOLD_DATA_KEY = "day";
        const string CLEAR_DATA_KEY = "clr";
        const string PUSH_GOLD_PREFS = "gldfpsh";

        //Handler of gold notification
        public bool HandleNotification(RemoteData data)
        {
            bool result = false;
            // Both checks always run, because |= evaluates its right side. A message with both
            // keys is cleared and then advanced, and the method returns true if either key was
            // found.
            result |= HandleClear(data);
            result |= HandleGold(data);
            return result;
        }

        bool HandleGold(RemoteData data)
        {
            var val = GetValueFromData(data, GOLD_DATA_KEY);
            if (string.IsNullOrEmpty(val) == false)
            {
                DailyBonusData.AddDay(1);
                DailyBonusData.NextDay(0);
                return true;
            }

            Debug.Log("GOLD_HANDLER::Not found gold key in notification");
            return false;
        }

            bool HandleClear(RemoteData data)
        {
                var val = GetValueFromData(data, CLEAR_DATA_KEY);
                if (string.IsNullOrEmpty(val) == false)
                {
                    DailyBonusData.NextDay(0);
                    Debug.Log("GOLD_HANDLER::Gold clear via notification");
                    return true;
                }

                Debug.Log("GOLD_HANDLER::Not found clear key in notification");
                return false;
            
        }

        string GetValueFromData(RemoteData data, string key)
        {
            var value = string.Empty;
            // TryGetValue sets value to null when the key is absent, and an empty value also
            // counts as absent. recievedData must not be null.
            data.recievedData.TryGetValue(key, out value);
            return value;
        }
    }
}
