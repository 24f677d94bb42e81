/*
 * Drives the on-screen crosshair: its sprite follows the attack type of the equipped weapon, its
 * tint follows a set of flag states, and its root can follow a projected world target. Callers set
 * or clear flags through AddState, and UpdateState picks the highest set flag and recolors both
 * images only when the chosen state changes. OnEnable subscribes to player-start and weapon-equip
 * events and OnDisable removes both handlers. attackRay casts from the main camera through the
 * crosshair image's screen position.
 */
using System.Collections;
using System.Linq;
using Game.DataBase;
using UnityEngine;
using UnityEngine.UI;

public class CrossHairUIController : SingletonMonoBehaviour<CrossHairUIController>
{
    public Sprite DefaultCrossHair;    
     /// <summary>
     /// Maps each weapon attack type to a crosshair sprite; ChangeCrossHair uses the first matching
     /// entry and falls back to DefaultCrossHair.
     /// </summary>
     public PairSpriteAttackType[] arrayAttackTypes;

    public enum CrossHairStates
    {
        Empty,
        CanAim,
        CanAttack,
        Peace
    }

    private CrossHairStates _state;
      private CrossHairStates _stateTemp;

    public CrossHairStates state
    {
        get { return _state; }
    }

    /// <summary>
    /// Bit mask of active states, bit index equal to the enum value: Empty is 1, CanAim 2,
    /// CanAttack 4, Peace 8.
    /// </summary>
    public int byteState;

    public void AddState(CrossHairStates state, bool isAdd = true)
    {
        // Example: CanAttack is 2, so bit is 2^2 = 4; adding sets that bit and removing clears
        // only that bit, leaving the others.
        byte bit = (byte) Mathf.Pow(2, (int) state);
        if (isAdd)
        {
            byteState = byteState | bit;
        }
        else
        {
            byteState = byteState & ~bit;
        }

        UpdateState();
    }

    private void UpdateState()
    {
        CrossHairStates state = CrossHairStates.Empty;
        // Scans all 32 bits from the top down, so the highest set bit wins. Example: byteState 6
        // (CanAim and CanAttack) yields CanAttack; 0 leaves the state at Empty.
        var bitArray = new System.Collections.BitArray(System.BitConverter.GetBytes(byteState));
        for (var i = bitArray.Length - 1; i >= 0; i--)
        {
            if (bitArray[i])
            {
                state = (CrossHairStates) i;
                break;
            }
        }

        // Colors are applied only on a change of state. CanAim has no case, so entering it keeps
        // the colors already shown.
        if (state != _state)
        {
            _state = state;
            switch (_state)
            {
                case CrossHairStates.Empty:
                    _image.color = def;
                    _damageIndicator.color = Color.white;
                    break;
                case CrossHairStates.CanAttack:
                    _image.color = canAttack;
                    _damageIndicator.color = canAttack;
                    break;
                case CrossHairStates.Peace:
                    _image.color = peaceColor;
                    _damageIndicator.color = peaceColor;
                    break;
            }
        }
    }


    [SerializeField] private Color def;
    [SerializeField] private Color canAttack;
    [SerializeField] private Color peaceColor = Color.green + Color.gray;
    [SerializeField] private Image _image;
    [SerializeField] private Image _damageIndicator;
    [SerializeField] private Transform root;

    public void Initialize()
    {
        // Requires PlayerAttack.Instance to exist; a null weapon shows the default sprite.
        ChangeCrossHair(PlayerAttack.Instance.EquipedWeapon);
        _damageIndicator.enabled = false;
    }

    public void OnEnable()
    {
        // Refreshes once right away, then keeps the sprite in step with later player starts and
        // weapon equips.
        UpdateIndicator();
        PlayerStats.OnPlayerStart += UpdateIndicator;
        PlayerEquipManager.OnWeaponEquiped += ChangeCrossHair;
    }

    void UpdateIndicator()
    {
        if (!PlayerEquipManager.Instance)
        {
            return;
        }
       
        // Takes the first equipped item marked as a weapon; if it is not a Weapon the cast gives
        // null and ChangeCrossHair shows the default sprite.
        IEquipable weapon   = PlayerEquipManager.Instance.EquipedItems.Keys.FirstOrDefault(x => x.EquipReference == GameItems.EquipReference.Weapon);


        if (weapon != null)
        {
            ChangeCrossHair(weapon as Weapon);
        }
    }

    public void OnDisable()
    {
        PlayerEquipManager.OnWeaponEquiped -= ChangeCrossHair;
        PlayerStats.OnPlayerStart -= UpdateIndicator;
    }


    public void ChangeCrossHair(Weapon weapon)
    {
        if (weapon == null)
        {
            _image.sprite = DefaultCrossHair;
            return;
        }

        var pair = arrayAttackTypes.FirstOrDefault(x => x.AttackType == weapon.AttackType);

        _image.sprite = pair == null? DefaultCrossHair : pair.sprite;
    }


    [System.Serializable]
    public class PairSpriteAttackType
    {
        public Sprite sprite;
        public GameItems.AttackType AttackType;
    }

    private Ray _cachedAttackRay;

    public Ray attackRay
    {
        get
        {
            // Without a main camera the last computed ray is returned; a zero origin means none
            // was ever computed, which is logged as an error.
            if (!Camera.main)
            {
                if (_cachedAttackRay.origin == Vector3.zero)
                {
                    Debug.LogError("[CrossHair] : Ray Not Found!");
                }

                return _cachedAttackRay;
            }

            // Every read with a camera recomputes the ray and stores it as the fallback.
            return _cachedAttackRay = Camera.main.ScreenPointToRay(_image.transform.position);
        }
    }

    private Vector3 clampedPos;

    public void UpdateTarget(Vector3 position)
    {
        // Needs Camera.main; the z of WorldToScreenPoint is the depth from the camera and is kept
        // unchanged.
        root.position = Camera.main.WorldToScreenPoint(position);

        // Keeps the crosshair in the middle 60% of the screen. Example: with a width of 1000, x =
        // 950 is clamped to 800 and x = 100 to 200.
        clampedPos.x = Mathf.Clamp(root.position.x, 0.2f * Screen.width, 0.8f * Screen.width);
        clampedPos.y = Mathf.Clamp(root.position.y, 0.2f * Screen.height, 0.8f * Screen.height);
        clampedPos.z = root.position.z;
        root.position = clampedPos;
    }

    public void Clear()
    {
        // Puts the root back at its parent's origin, dropping any target tracking.
        root.localPosition = Vector3.zero;
    }
}
