using MoreMountains.CorgiEngine;
using UnityEngine;

/// <summary>
/// Pickup that gives the player its weapon.
/// </summary>
public class WeaponUpgrade : MonoBehaviour
{
    public Weapon weapon;

    void OnTriggerEnter2D(Collider2D collider)
    {
        CharacterShoot shoot = collider.GetComponent<CharacterShoot>();
        if (shoot == null)
            return;
        shoot.ChangeWeapon(weapon);
        gameObject.SetActive(false);
    }
}
