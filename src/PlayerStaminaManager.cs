/*
 * Drains stamina while the player runs with enough input or swims, and refills it once draining
 * has paused for _refillTime seconds. Each UpdateStamina call moves stamina by Time.deltaTime
 * times a factor and then reports the new percentage.
 */
using GALMEZA.Game;
using GALMEZA.Game.Person;
using GALMEZA.Reusable;

using UnityEngine;

[System.Serializable]
public class PlayerStaminaManager : MonoBehaviour
{
	[SerializeField] RangedFloatValue _stamina = new RangedFloatValue (0, 100, 100);
	public static event System.Action<float> OnStaminaPercentsChange;
	public float drowFactor = 1;
	public float refillFactor = 3;

	float _timer = float.MinValue;
	[SerializeField] float _refillTime = 1;

	public bool DrowStamina()
	{ 
		// Summed absolute input must exceed 0.8; for example, 0.5 horizontal plus 0.4 vertical
		// gives 0.9 and drains.
		if(PersonInput.Instance._moveState == PersonInput.PersonMoveState.Run && Mathf.Abs(PersonInput.Instance.HorizontalInput) + Mathf.Abs(PersonInput.Instance.VerticalInput) > 0.8)
				return true;

		if(PersonInput.Instance._moveState == PersonInput.PersonMoveState.Swim)
			return true;

		return false;
	}
	public void UpdateStamina()
	{
		if(DrowStamina())
		{	
			_timer = Time.time;
			_stamina.CurrentValue -= Time.deltaTime * drowFactor;

			if(OnStaminaPercentsChange != null) OnStaminaPercentsChange(_stamina.Percents);
			
		}
		else
		{
			// _timer starts at float.MinValue, so refilling can begin at once if nothing has
			// drained yet.
			if(_timer + _refillTime < Time.time && _stamina.CurrentValue < _stamina.MaxValue)
			{
				_stamina.CurrentValue += Time.deltaTime * refillFactor;
				
				if(OnStaminaPercentsChange != null) OnStaminaPercentsChange(_stamina.Percents);
			}
		}

	}
}
