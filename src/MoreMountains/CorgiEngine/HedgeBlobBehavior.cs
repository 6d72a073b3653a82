/*
 * Adds one enemy's state reactions to EnemyBehavior's state machine. CanEnterState decides which
 * states may be entered, EnterState starts each one's animation, and OneShotState plays attack and
 * hit as momentary actions. Death effects come from two places: JustBeforeDie spawns the explosion
 * and sound at the body, and entering Die fires the animator trigger and the death particles.
 */
using UnityEngine;
using System.Collections.Generic;

namespace MoreMountains.CorgiEngine
{
    public class HedgeBlobBehavior : EnemyBehavior
    {
        [SerializeField]
        private List<ParticleSystem> dieParticleSystems;
        [SerializeField]
        private List<ParticleSystem> hitParticleSystems;
        [SerializeField]
        private List<ParticleSystem> attackParticleSystems;
        public Transform bodyTransform;

        protected override void Start()
        {
            base.Start();
            // This runs after base.Start(), so it replaces any default the base set there.
            defaultAnimationState = "HedgeBlob_EditPose";
        }

        protected override void JustBeforeDie()
        {
            // The explosion is placed at the body's position, so without bodyTransform both the FX
            // and the death sound are skipped and only a warning is logged.
            if (bodyTransform)
            {
                Debug.Log("Create particle system before die");
                FxCreator.AddFX(gameObject, bodyTransform.position, null, "ExplosionDeath", true, 1);

                Renvevo.Singleton<SoundManager>.Instance.PlaySound(GetComponent<SFXObject>().sfxDisabled, transform.localPosition);
            }
            else
            {
                Debug.LogWarning("HedgeBlob : bodyTransform missing to display death FX");
            }
        }

        public override bool OneShotState(State state)
        {
            base.OneShotState(state);

            // The base call still runs, but a dead enemy with deadBlockOtherAnimation set refuses
            // every one-shot.
            if( currentState == State.Die && deadBlockOtherAnimation )
            {
                return false;
            }

            switch (state)
            {
                case State.Attack:
                    PlayAnimation_Attack();

                    if (attackParticleSystems != null)
                    {
                        DisplayParticles(attackParticleSystems);
                    }

                    // The damage centre is two units along transform.right. The sign follows
                    // facing: a negative localScale.x gives +2·right, and a positive one gives
                    // −2·right.
                    EnemyBehavior.CreateDamagaArea(transform, 1.5f, transform.position + transform.right * 2 * (transform.localScale.x < 0 ? 1 : -1), 2, 11, 0.5f, true, false, true, true, true);
                    SFXObject sfx = GetComponent<SFXObject>();
                    // One attack clip is picked at random, and an empty list plays nothing.
                    if (sfx.sfxAttack.Count > 0)
                    {
                        Renvevo.Singleton<SoundManager>.Instance.PlaySpatializedSound(sfx.sfxAttack[Random.Range(0, sfx.sfxAttack.Count)], transform.localPosition, sfx.minDist, sfx.maxDist);
                    }
                    return true;

                case State.Hit:
                    if (hitParticleSystems != null)
                    {
                        DisplayParticles(hitParticleSystems);
                    }

                    // Each hit restarts the red flash at its full duration.
                    hitHurtRedFlashTimeRest = hitHurtRedFlashTime;
                    return true;
            }

            return false;
        }

        protected override void ExitState(State state)
        {

        }

        protected override void EnterState(State state)
        {
            switch (state)
            {
                case State.Die:
                    Animator.SetTrigger("die");
                    DisplayParticles(dieParticleSystems);
                    break;

                case State.Idle: PlayAnimation_Idle(); break;
                case State.MoveBackWard: PlayAnimation_Backward(); break;
                case State.MoveForward: PlayAnimation_MoveForward(); break;
            }
        }

        /// <summary>
        /// Attack and Hit are never entered as states, only played as one-shots. Jump is allowed
        /// here, but EnterState plays no animation for it.
        /// </summary>
        protected override bool CanEnterState(State state)
        {
            bool ret = false;

            switch (state)
            {
                case State.Jump: ret = true; break;
                case State.Die: ret = true; break;
                case State.Idle: ret = true; break;
                case State.MoveBackWard: ret = true; break;
                case State.MoveForward: ret = true; break;
            }

            return ret;
        }
    } // class HedgeBlobBehavior
} // namespace MoreMountains.CorgiEngine
