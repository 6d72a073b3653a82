/*
 * Defines how a wizard-type enemy reacts to its states. One-shot states play attack effects, fire
 * a projectile or start a hit flash; entering a state starts its animation, and CanEnterState
 * decides which transitions are allowed. Projectiles come from a serialized prefab or from
 * ProjectileManager's shared prefabs, picked by currentAttackType, and spawn at
 * projectileStartingTransform. An object named GreedyBear(Clone) never enters Die: it bursts into
 * four gravity-driven cookies and is deactivated instead.
 */
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;
using System.Collections.Generic;
using UnityEngine;

namespace MoreMountains.CorgiEngine
{
    public class WizardBehavior : EnemyBehavior
    {
        /// <summary>
        /// Particle lists passed to DisplayParticles on death, on hit and on attack.
        /// </summary>
        [SerializeField] List<ParticleSystem> dieParticleSystems;
        [SerializeField] List<ParticleSystem> hitParticleSystems;
        [SerializeField] List<ParticleSystem> attackParticleSystems;
        [SerializeField] List<ParticleSystem> stepParticleSystems;

        /// <summary>
        /// Projectile fired only when currentAttackType is Simple.
        /// </summary>
        [SerializeField] GameObject prefab_Projectile;

        /// <summary>
        /// The base runs first, and then a dead enemy whose other animations are blocked refuses
        /// everything. Attack, Special1 and Hit return true; every other state returns false.
        /// </summary>
        public override bool OneShotState(State state)
        {
            base.OneShotState(state);
            if (currentState == State.Die && deadBlockOtherAnimation)
                return false;

            switch (state)
            {
                case State.Attack:
                    PlayAnimation_Attack();
                    if (attackParticleSystems != null)
                        DisplayParticles(attackParticleSystems);
                    return true;
                case State.Special1:
                    // The attack sound plays even when ShootProjectile finds no prefab and fires
                    // nothing.
                    ShootProjectile();
                    PlayAttackSfx();
                    return true;
                case State.Hit:
                    if (hitParticleSystems != null)
                        DisplayParticles(hitParticleSystems);
                    // Sets the red-flash counter back to its full duration, so a new hit restarts
                    // the flash.
                    hitHurtRedFlashTimeRest = hitHurtRedFlashTime;
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Picks the prefab for currentAttackType. A null prefab, or any attack type not listed
        /// here, means nothing is shot.
        /// </summary>
        private void ShootProjectile()
        {
            if (currentAttackType == AttackType.Simple)
            {
                if (prefab_Projectile != null)
                    Shoot(prefab_Projectile);
            }
            else if (currentAttackType == AttackType.Frostball)
            {
                if (ProjectileManager.instance.prefab_frostball != null)
                    Shoot(ProjectileManager.instance.prefab_frostball.gameObject);
            }
            else if (currentAttackType == AttackType.Fireball)
            {
                if (ProjectileManager.instance.prefab_fireball != null)
                    Shoot(ProjectileManager.instance.prefab_fireball.gameObject);
            }
            else if (currentAttackType == AttackType.Cookie)
            {
                if (ProjectileManager.instance.prefab_cookie != null)
                    Shoot(ProjectileManager.instance.prefab_cookie.gameObject);
            }
        }

        public virtual void Shoot(GameObject prefab)
        {
            // The shot itself uses only shootDirection, built from the spawn transform.
            Vector2 faceDirection = (transform.right * (this.transform.localScale.x > 0 ? -1 : 1)).normalized;
            // Flips the y of the spawn point's up axis: up (0.6, 0.8) becomes (0.6, -0.8), and
            // straight up (0, 1) shoots straight down.
            Vector2 shootDirection = new Vector2(projectileStartingTransform.up.x, projectileStartingTransform.up.y * -1).normalized;

            GameObject projectile = Instantiate(prefab, projectileStartingTransform.position, projectileStartingTransform.rotation);
            Projectile projectileScript = projectile.GetComponent<Projectile>();
            // The third argument is twice the unit direction; normalizing it again has no effect.
            projectileScript.Initialize(gameObject, shootDirection, shootDirection.normalized * 2);
            // The shooter's own CanTakeDamage is passed to AddIgnore.
            projectileScript.AddIgnore(GetComponent<CanTakeDamage>());
            projectileScript.attackType = currentAttackType;

            if (projectileScript.ShootEffect != null)
            {
                GameObject o = Instantiate(projectileScript.ShootEffect, projectileStartingTransform.position, projectileStartingTransform.rotation);
                // Turns the effect so its right axis points back against the shot.
                o.transform.right = -shootDirection;
            }
        }

        /// <summary>
        /// Unlike Shoot, the caller gives the direction. Switching the projectile's Rigidbody2D to
        /// Dynamic lets physics and gravity move it, so the prefab must carry a Rigidbody2D.
        /// </summary>
        public virtual void GravityShoot(GameObject prefab, Vector2 direction)
        {
            GameObject projectile = Instantiate(prefab, projectileStartingTransform.position, projectileStartingTransform.rotation);
            Projectile projectileScript = projectile.GetComponent<Projectile>();
            // For (0.8, 0.4), the third argument is about (1.79, 0.89).
            projectileScript.Initialize(gameObject, direction, direction.normalized * 2);
            projectileScript.AddIgnore(GetComponent<CanTakeDamage>());
            projectile.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Dynamic;
            projectileScript.attackType = currentAttackType;
        }

        protected override void ExitState(State state)
        {

        }

        /// <summary>
        /// Only Die, Idle and the two move states do anything here; Die fires the "die" trigger and
        /// the death particles.
        /// </summary>
        protected override void EnterState(State state)
        {
            switch (state)
            {
                case State.Attack:
                    break;
                case State.Hit:
                    break;
                case State.Jump:
                    break;
                case State.Die:
                    Animator.SetTrigger("die");
                    DisplayParticles(dieParticleSystems);
                    break;
                case State.Idle:
                    PlayAnimation_Idle();
                    break;
                case State.MoveBackWard:
                    PlayAnimation_Backward();
                    break;
                case State.MoveForward:
                    PlayAnimation_MoveForward();
                    break;
                case State.Special1:
                    break;
                case State.Special2:
                    break;
            }
        }

        /// <summary>
        /// Anything not set to true is refused, so Hit, Special1, Special2 and dieEnd always return
        /// false.
        /// </summary>
        protected override bool CanEnterState(State state)
        {
            bool value = false;
            switch (state)
            {
                case State.Attack:
                    value = true;
                    break;
                case State.Hit:
                    break;
                case State.Jump:
                    value = true;
                    break;
                case State.Die:
                    Debug.Log("have to die");
                    // The GreedyBear clone returns false, so it never enters Die; its exploding
                    // effects and cookieExplosion take the place of a normal death.
                    if (gameObject.name == "GreedyBear(Clone)")
                    {
                        Debug.Log("Greedy Bear die");
                        SoundManager.Instance.PlaySound(sfxObject.sfxDisabled, transform.localPosition);
                        FxCreator.AddFX(gameObject, transform.position, null, "ExplosionDeath");
                        cookieExplosion();
                    }
                    else
                    {
                        value = true;
                    }
                    break;
                case State.Idle:
                    value = true;
                    break;
                case State.MoveBackWard:
                    value = true;
                    break;
                case State.MoveForward:
                    value = true;
                    break;
                case State.Special1:
                    break;
                case State.Special2:
                    break;
                // Plays the death sound and explosion effect while still refusing the state.
                case State.dieEnd:
                    SoundManager.Instance.PlaySound(sfxObject.sfxDisabled, transform.localPosition);
                    FxCreator.AddFX(gameObject, transform.position, null, "ExplosionDeath");
                    break;
            }
            return value;
        }

        /// <summary>
        /// Needs an IABehaviour component and ProjectileManager's cookie prefab. Fires four cookies
        /// in a fan, two rightward and two leftward, then deactivates the enemy.
        /// </summary>
        public void cookieExplosion()
        {
            GetComponent<IABehaviour>().explosiveCookie();
            GravityShoot(ProjectileManager.instance.prefab_cookie.gameObject, new Vector2(0.8f, 0.4f));
            GravityShoot(ProjectileManager.instance.prefab_cookie.gameObject, new Vector2(0.4f, 0.8f));
            GravityShoot(ProjectileManager.instance.prefab_cookie.gameObject, new Vector2(-0.4f, 0.8f));
            GravityShoot(ProjectileManager.instance.prefab_cookie.gameObject, new Vector2(-0.8f, 0.3f));
            // Deactivation comes last, after every cookie has been spawned from
            // projectileStartingTransform.
            gameObject.SetActive(false);

        }
    }
}
