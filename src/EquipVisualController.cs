/*
 * Shows the equipped weapon's model in hand (player and armed AI): the Resources prefab
 * "Items/<weapon name>" is put under _weaponDot. EquipWeapon(null) takes it away.
 */
using Game.DataBase;
using UnityEngine;

public class EquipVisualController : MonoBehaviour
{
    public Transform _weaponDot;
    public GameObject _weaponEquiped;

    public void EquipWeapon(Weapon weapon)
    {
        if (_weaponEquiped)
            Destroy(_weaponEquiped);
        _weaponEquiped = null;

        if (weapon == null)
            return;

        var prefab = Resources.Load<GameObject>("Items/" + weapon.Name);
        if (!prefab)
            return;

        Transform dot = _weaponDot ? _weaponDot : transform;
        _weaponEquiped = Instantiate(prefab, dot.position, dot.rotation);
        _weaponEquiped.transform.SetParent(dot);
    }
}
