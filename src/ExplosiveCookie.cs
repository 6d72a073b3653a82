/*
 * Drives a spinning cookie projectile that, once isSticked is true, counts up to cookieLifeTime
 * while flashing its sprite red and white, then explodes. The cookie adds itself to
 * ProjectileManager's cookies list on Start and removes itself just before exploding. The flash
 * phases get shorter as the remaining time drops.
 */
using System.Collections.Generic;
using UnityEngine;
using MoreMountains.CorgiEngine;

public class ExplosiveCookie : MonoBehaviour
{
    //Vars
    public bool isSticked;
    public float speedRotate;
    public float cookieLifeTime;

    //GameObject
    public GameObject stickedEffect;

    //private
    float cooldown;
    private float cooldownWhite;
    private float cooldownRed;
    private float currentCooldownWhite;
    private float currentCooldownRed;
    bool isRed;
    private float angleZ;
    // Start is called before the first frame update
    void Start()
    {
        isSticked = false;
        cooldown = 0.0f;
        isRed = false;
        ProjectileManager.instance.cookies.Add(this.gameObject);
    }

    // Update is called once per frame
    void Update()
    {
        animCookieLaunch();

        // The timer only advances while stuck, so an unstuck cookie never reaches the explosion
        // branch.
        if (isSticked && cooldown < cookieLifeTime)
        {
            cooldown += Time.deltaTime;

        }else if (cooldown >= cookieLifeTime)
            {
                destroyCookie();
            }

        // Both phase lengths shrink with the remaining time. For example, with lifetime 5 and
        // cooldown 4, the white phase is min(0.5, 1) = 0.5 and the red phase is min(0.25, 0.4) =
        // 0.25.
        cooldownWhite = Mathf.Min((cookieLifeTime - cooldown) / 2, 1.0f);
        cooldownRed = Mathf.Min((cookieLifeTime - cooldown) / 4, 0.4f);
        if (isSticked) {

            if (isRed)
            {
                currentCooldownRed = 0.0f;
                if (currentCooldownWhite < cooldownWhite)
                {
                    currentCooldownWhite += Time.deltaTime;
                }
                else {
                    isRed = false;
                    animCookieSticked(Color.white);
                }
            }
            else {
                currentCooldownWhite = 0.0f;
                if (currentCooldownRed < cooldownRed)
                {
                    currentCooldownRed += Time.deltaTime;
                }
                else
                {
                    isRed = true;
                    animCookieSticked(Color.red);
                }
            }
        }
    }

    void animCookieLaunch()
    {
        // angleZ keeps growing after sticking, but it is only applied while the cookie is unstuck,
        // so a stuck cookie's rotation stays frozen.
        angleZ += speedRotate * Time.deltaTime;
        if(!isSticked)
        {
            transform.eulerAngles = new Vector3(0, 0, angleZ);
        }
    }

    void destroyCookie()
    {
        ProjectileManager.instance.cookies.Remove(this.gameObject);
        EnemyBehavior.CreateDamagaArea(transform, 3, transform.position, 5, 10, 0.3f, true, true, true, false, false);
        Instantiate(this.GetComponent<SimpleProjectile>().DestroyedEffect, transform.position, transform.rotation);
        Destroy(gameObject);
    }

    void animCookieSticked(Color color)
    {
        // This expects a child named "Sprite" that has a SpriteRenderer.
        transform.Find("Sprite").GetComponent<SpriteRenderer>().color = color;
    }
}
