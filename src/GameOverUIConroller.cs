/*
 * Game-over screen that, each frame, shows the time left until the respawn deadline and the price
 * of respawning early. On request it spends SOFT currency to respawn at once.
 */
using Game.UI;
using GALMEZA.Game;
using SmartLocalization;
using System;
using UnityEngine;
using UnityEngine.UI;

public class GameOverUIConroller : UIController
{
    public Text _TimerText;
    public const string tomerFormat = "Respanw in: {0}";
    public Text _crystalText;
    public GameObject _crystalImage;

    public override ControllerNames Name
    {
        get
        {
            return ControllerNames.GameOverUIController;
        }
    }

    public void UpdateTimer(TimeSpan span)
    {
        if(span.TotalSeconds >= 0)
        {
            // Splitting at '.' drops fractional seconds, and the price is half the remaining
            // seconds. For example, 90 s left shows "00:01:30" and 45.
            _TimerText.text = string.Format(tomerFormat, span.ToString().Split('.')[0]);
            _crystalText.text = ((int)(span.TotalSeconds / 2)).ToString();
        }
    }

    public void Update()
    {
        UpdateTimer(TimeLasts);
    }

    TimeSpan TimeLasts
    {
        get
        {
            return GameOverManager.Instance.DieTime - TimeManager.CurrentDateTime;
        }
    }

    public void RespawnNow()
    {
        // Past the deadline the price clamps to 0; with too little currency nothing happens.
        int price = Math.Max(0, (int)(TimeLasts.TotalSeconds / 2));

        if (Wallet.GetCurrency("SOFT") >= price)
        {
            Wallet.Spend("SOFT", price);
            GameOverManager.Instance.Respawn();
        }
    }
}
