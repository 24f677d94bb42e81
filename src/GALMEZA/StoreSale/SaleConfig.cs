/*
 * One store sale: the product it sells and its window, in UTC ("yyyy-MM-dd HH:mm:ss"), read on the
 * game clock. While the clock is unknown no sale runs.
 */
using System;
using System.Globalization;

namespace GALMEZA.StoreSale
{
    [Serializable]
    public class SaleConfig
    {
        public string SKU;
        public string StartTime;
        public string EndTime;

        DateTime Start { get { return DateTime.Parse(StartTime, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal); } }
        DateTime End { get { return DateTime.Parse(EndTime, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal); } }

        public bool IsAvailable()
        {
            return TimeManager.IsInited && TimeManager.CurrentDateTime >= Start && TimeManager.CurrentDateTime < End;
        }

        /// <summary>Time left, as hours:minutes:seconds; 00:00:00 once the sale is over.</summary>
        public string GetTimer()
        {
            var left = IsAvailable() ? End - TimeManager.CurrentDateTime : TimeSpan.Zero;
            return string.Format("{0:00}:{1:00}:{2:00}", (int)left.TotalHours, left.Minutes, left.Seconds);
        }
    }
}
