/*
 * Shows the daily bonus screen, redrawing it on enable and whenever OnShowStateChanged fires. Each
 * redraw hides the close button, reports the current day to analytics and fills one view per day.
 * Claiming grants the next day's balance through ShopManager, writes the inventory record and
 * advances the day, then shows the close button.
 */
using GALMEZA.Services.DailyBonus;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace GameUI.DailyBonus {
	public class DailyBonusUIController : MonoBehaviour {

		#region Show State Methods

		[SerializeField] private GameObject _buttonTake, _buttonClose;
		[SerializeField] private DailyBonusContentView[] _views;

		private void OnEnable () {

			SetViews();

			DailyBonusData.OnShowStateChanged += SetViews;
		}

		private void OnDisable () {

			DailyBonusData.OnShowStateChanged -= SetViews;
		}

		private const string localizationBaseKey = "Day ";

		private void SetViews () {

			// Close stays hidden until Btn_recieve shows it again after a claim.
			_buttonClose.SetActive(false);
			// Claim shows only while a day can be taken, so one day is granted once.
			_buttonTake.SetActive(DailyBonusData.IsAvailable);

			GoogleAnalyticsService.SendEvent("DailyBonus", "Day", DailyBonusData.CurrentDay, 0);
			for (int i = 0; i < _views.Length; i++) {
				// For example, with WeekDay 2, view 0 gets "Day 1" and GetBalance(1), and views 0
				// and 1 get state true.
				_views[i].SetTitle(localizationBaseKey + "" + (i + 1))
						 .SetBalance(DailyBonusData.GetBalance(i + 1))
						 .SetState(i < DailyBonusData.WeekDay);
			}
		}

		#endregion

		#region UI Template Methods

		public void Btn_close () {
			SceneManager.UnloadSceneAsync("DailyBonus");
		}

		public void Btn_recieve () {
			// WeekDay 3 grants day 4's balance, while WeekDay 7 gives 7 + 1 - 7 = 1 and wraps to
			// day 1.
			ShopManager.Activate(DailyBonusData.GetBalance(DailyBonusData.WeekDay + 1 + (DailyBonusData.WeekDay == 7 ? -7 : 0)));
			DataBaseManager.GameDataBase.Write<Game.DataBase.InventoryRecord>(null);
			DailyBonusData.NextDay(1);
			_buttonClose.SetActive(true);
		}

		#endregion

	}
}
