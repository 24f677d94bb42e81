/*
 * Shows a rate-the-game prompt by additively loading the "RateUsWindow" scene on scene loads, once
 * TimeManager is ready and a cooldown has passed. The player's answer is kept in PlayerPrefs, so
 * it outlives the session: Yes or No stop the prompt for good, while None or Later allow it again
 * after the cooldown. The cooldown deadline lives only in memory. It is stamped on first
 * initialization and pushed forward by AddTimer.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using GALMEZA.Reusable.SceneLoader;
using System;

namespace GameUI.RateUs
{
	public sealed class RateUsManager : SingletonMonoBehaviour<RateUsManager>
	{
		private const string WINDOW_STATE_KEY = "RateUsWindowState";
		/// <summary>
		/// Minutes, since it is passed to AddMinutes.
		/// </summary>
		private const double COOLDOWN_TIME = 6.0;

		[SerializeField] private System.DateTime _cooldownTime;
		[SerializeField] private bool _isInited;

		/// <summary>
		/// The getter has a side effect. The first read after TimeManager is ready sets the
		/// cooldown deadline six minutes ahead. Before that, every caller sees false, so nothing
		/// can show.
		/// </summary>
		private bool IsInited
		{
			get 
			{
				if(!_isInited && TimeManager.IsInited)
				{
					_cooldownTime = TimeManager.CurrentDateTime.AddMinutes(COOLDOWN_TIME);
					_isInited = true;
					Debug.Log($"[{nameof(RateUsManager)}] -> Inited");
				}
				return _isInited;
			}
		}

		public bool IsAvailable
		{
			get
			{
				var isAvailable = false;

				// There is no default branch, so a stored value outside these four cases yields
				// false.
				switch(_windowState)
				{
					case RateUsState.None:
						isAvailable = IsCooldowned();
						break;

					case RateUsState.Later:
						isAvailable = IsCooldowned();
						break;

					case RateUsState.No:
						isAvailable = false;
						break;

					case RateUsState.Yes:
						isAvailable = false;
						break;
				}

				return isAvailable;
			}
		}

		private RateUsState _windowState
		{
			get 
			{
				// A missing key reads as enum value 0.
				return (RateUsState)PlayerPrefs.GetInt(WINDOW_STATE_KEY, 0);
			}
			set 
			{
				PlayerPrefs.SetInt(WINDOW_STATE_KEY, (int)value);
			}
		}

		private void OnEnable()
		{
			SceneManager.sceneLoaded += OnSceneLoadedHandler;
		}

		private void OnDisable()
		{
			SceneManager.sceneLoaded -= OnSceneLoadedHandler;
		}

		private void OnSceneLoadedHandler(Scene scene, LoadSceneMode loadMode)
		{
			if(IsInited)
			{
				Show();
			}
		}

		public void Show()
		{
			if(IsAvailable && IsCooldowned())
			{
				GoogleAnalyticsService.SendPage($"RateUs", "None", true);
				// Loading the window raises sceneLoaded again. The isLoaded check in
				// LoadSceneNoManage keeps a second copy from loading.
				SceneLoader.LoadSceneNoManage("RateUsWindow", LoadSceneMode.Additive);
			}
		}

		public void Hide()
		{
			SceneManager.UnloadSceneAsync("RateUsWindow");
		}

		public void SetState(RateUsState state)
		{
			GoogleAnalyticsService.SendEvent($"RateUs", $"{state.ToString()}", "0");

			_windowState = state;
		}

		public void AddTimer()
		{
			// For example, after a Later answer, calling this makes the prompt eligible again only
			// six minutes from now.
			_cooldownTime = TimeManager.CurrentDateTime.AddMinutes(COOLDOWN_TIME);
		}

		private bool IsCooldowned()
		{
			if(IsInited)
			{
				// The current time must be strictly past the deadline; equal times still count as
				// cooling down.
				if(DateTime.Compare(TimeManager.CurrentDateTime, _cooldownTime) > 0)
				{
					return true;
				}
				else
				{
					return false;
				}
			}

			return false;
		}
	}
}
