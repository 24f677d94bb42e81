/*
 * Fills one daily bonus slot: its received state, item count, item sprite and localized title.
 * Each setter returns the same view, so calls can be chained as
 * SetState(x).SetBalance(b).SetTitle(k).
 */
using GameUI.DailyBonus;
using UnityEngine;
using UnityEngine.UI;

namespace GameUI.DailyBonus
{
	public class DailyBonusContentView : MonoBehaviour
	{
		[SerializeField]
		private GameObject _recievedBG;

		[SerializeField]
		private GameObject _recievedConfirmImage;

		[SerializeField]
		private Text _costLabel;

		[SerializeField]
		private Text _titleLabel;

		[SerializeField]
		private Image _slotIcon;

		/// <summary>
		/// The Reset and context-menu path binds the first Image and first Text found on this
		/// object or its children. Other references must be assigned by hand.
		/// </summary>
		[ContextMenu("Init")]
		private void Reset()
		{
			_slotIcon = GetComponentInChildren<Image>();
			_titleLabel = GetComponentInChildren<Text>();
		}

		/// <summary>
		/// _recievedBG must be assigned, while the confirm image is optional. Both show or hide
		/// together, following isActive.
		/// </summary>
		public DailyBonusContentView SetState(bool isActive)
		{
			_recievedBG.SetActive(isActive);
			if (_recievedConfirmImage != null)
			{
				_recievedConfirmImage.SetActive(isActive);
			}
			return this;
		}

		/// <summary>
		/// The Unity object bool checks skip any label or icon left unassigned. The sprite is
		/// looked up from the balance's ItemId.
		/// </summary>
		public DailyBonusContentView SetBalance(ShopBalance balance)
		{
			if (_costLabel)
			{
				_costLabel.text = balance.ItemCount.ToString();
			}
			if (_slotIcon)
			{
				_slotIcon.sprite = DataBaseManager.ToSprite(balance.ItemId);
			}
			return this;
		}

		/// <summary>
		/// The key is resolved inside the "DailyBonus" localization category.
		/// </summary>
		public DailyBonusContentView SetTitle(string localizationKey)
		{
			_titleLabel.text = Localization.GetValueWithinCategory("DailyBonus", localizationKey);
			return this;
		}
	}
}
