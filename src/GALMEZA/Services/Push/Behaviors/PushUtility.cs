/*
 * Shifts a push fire time out of local quiet hours and writes it back through the ref parameter as
 * UTC.
 */
using System;

namespace GALMEZA.Services.Push.Behaviors
{
    public static class PushUtility
    {

        public static void SetSilent(ref DateTime fireTime)
        {
            // Quiet hours run from 23:00 today to 10:00 tomorrow. For example, 23:30 becomes 10:00
            // the next day, and 07:00 today becomes 10:00 today.
            var midnight = DateTime.Today.AddHours(23);
            var morning = DateTime.Today.AddHours(10);
            var nextDayMorning = morning.AddDays(1);
            var fireTimeToLocal = fireTime.ToLocalTime();

            //Delay to nextday morning
            if (fireTimeToLocal.CompareTo(midnight) > 0 && fireTimeToLocal.CompareTo(nextDayMorning) < 0)
            {
                fireTimeToLocal = nextDayMorning;
            }
            //Delay to morning
            if (fireTimeToLocal.CompareTo(morning) < 0)
            {
                fireTimeToLocal = morning;
            }
            fireTime = fireTimeToLocal.ToUniversalTime();
        }
    }
}
