/*
 * Holds projectile prefabs and a cookie list behind a static instance, which the most recently
 * awakened component overwrites.
 */
using System.Collections.Generic;
using UnityEngine;
using MoreMountains.CorgiEngine;

public class ProjectileManager : MonoBehaviour
{
    public static ProjectileManager instance;
    public Projectile prefab_frostball;
    public Projectile prefab_fireball;
    public Projectile prefab_cookie;
    public List<GameObject> cookies = new List<GameObject>();

    private void Awake()
    {
        instance = this;
    }
}
