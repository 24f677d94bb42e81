/*
 * Ad trigger set up in the inspector: Call queues the chosen reward when rewarded video is among
 * the allowed types, then asks AdvertiseManager for all allowed types as one bitmask.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using GALMEZA.Plugins.Advertise.Appodeal;

namespace GALMEZA.Plugins.Advertise.Appodeal
{
    public class AdvertiseCaller : MonoBehaviour
    {
        [SerializeField]
        private AdvertiseTypes[] _avalible;
        private int _adTypes;

        [SerializeField]
        private RewardTypes _reward;
        /// <summary>
        /// Indexed by the integer value of _reward: 0 only logs, 1 adds 100 SOFT currency and 2
        /// only logs; a value past the end throws.
        /// </summary>
        public List<Action> RewardsList = new List<Action>
        {
            () => { Debug.Log("Null Reward"); },
            () => { Debug.Log("Add Soft"); Wallet.AddCurrency("SOFT", 100); },
            () => { Debug.Log("Pet delegate not exist"); }
        };

        /// <summary>
        /// Сразу конвертирует списко доступных в битовую маску
        /// </summary>
        public int AdTypes
        {
            get
            {
                _adTypes = 0;
                for (int i = 0; i < _avalible.Length; i++)
                {
                    // ORs each entry's integer value, so entries worth 2 and 4 give 6; an empty
                    // array gives 0.
                    _adTypes = _adTypes | (int)_avalible[i];
                }
                return _adTypes;
            }
        }

        public void Call()
        {
            if(_avalible.Contains(AdvertiseTypes.REWARDED_VIDEO))
            {
                // Added before RequestAds runs, so the reward callback already exists when the
                // request checks for it; removed first, so repeated presses queue it once.
                RewardedAdListener.OnRewardSuccess -= RewardsList[(int)_reward];
                RewardedAdListener.OnRewardSuccess += RewardsList[(int)_reward];
            }

            AdvertiseManager.Instance.RequestAds(AdTypes);
        }
    }
}
