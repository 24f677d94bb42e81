/*
 * Shows a countdown to 24 hours after the first launch and hides its object once that moment
 * passes.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ShopSaleUIController : MonoBehaviour
{
    DateTime _firstLaunch;
    DateTime _saleTime;

    [SerializeField]
    Text _timerText;

    void Start()
    {
        _firstLaunch = TimeManager.GetFirstLaunchTime();
        _saleTime = _firstLaunch.AddHours(24);
    }

    TimeSpan ts;

    void Update()
    {
        ts = _saleTime - TimeManager.CurrentDateTime;
        if (ts.TotalSeconds <= 0)
        {
            gameObject.SetActive(false);
            Debug.Log("SALE ENDED " + ts);
            return;
        }
        // Formats the remaining span as hours, minutes and seconds; for example, 90 minutes left
        // shows 01:30:00.
        _timerText.text = string.Format("{0:00}:{1:00}:{2:00}", ts.Hours, ts.Minutes, ts.Seconds);
    }
}
