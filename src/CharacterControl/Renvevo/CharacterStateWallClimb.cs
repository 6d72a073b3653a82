/*
 * Runs the wall-climb state, whose id is 5. Entry zeroes all forces, turns gravity off, and plays
 * the grip sound and effect. Each update moves the character, then goes to state 1 on landing or
 * to state 9 when TestSide reports 0. VerticalMovement speeds the climb up or down from input up
 * to climbSpeed and matches the wall's speed when input stops. It also drives the slide sound and
 * grip particles. Gravity stays off until onExit turns it back on and clears the wall flags.
 */
namespace CharacterControl.Renvevo
{
    using UnityEngine;
    using Renvevo;
    using MoreMountains.CorgiEngine;

    public class CharacterStateWallClimb : CharacterControllerState
    {
        [SerializeField] GameObject gripFx;
        ParticleSystem climbParticles;

        [Header("Wall climp property")]
        public float climbSpeed = 3.0f;
        public float miniJumpForceAtTop = 2.0f;

        public float frictionUP = 0.97f;
        public float frictionDown = 0.97f;
        public float acceleration = 0.3f;

        public float gripFxSpeedStart = 0.3f;


        private void Awake()
        {
            _identifier = 5;
            // gripFx must be assigned and carry a ParticleSystem, because every later Play and
            // Stop goes through climbParticles.
            climbParticles = gripFx.GetComponent<ParticleSystem>();
        }


        public override void onInit()
        {
            base.onInit();
            // The grip particles stay off until VerticalMovement decides to play them.
            climbParticles.Stop();
        }

        public override void onEnter(ICharacterControllerState fromState)
        {
            if (isOpening)
                return;

            base.onEnter(fromState);

            character.BehaviorState.WallClimb = true;
            // Forces are zeroed and gravity is disabled so the character holds where it grabbed
            // the wall.
            character.Controller.SetHorizontalForce(0, false, Space.Self);
            character.Controller.SetVerticalForce(0, Space.Self);
            character.Controller.ActivateGravity(false);
            SoundManager.Instance.PlaySound(character.playerGripSfx, character.transform.position);

            FxCreator.AddFX(gameObject, character.controller.BottomPosition, null, "Grip_Wall");
        }

        public override void TriggerEvent(CharacterEvent pEvent)
        {
            base.TriggerEvent(pEvent);

            if (pEvent == CharacterEvent.JUMP)
                character.SetCurrentState(4, true);
        }

        public override void onUpdate()
        {
            HorizontalMovement();
            VerticalMovement();

            // The grounded check comes first and returns, so landing requests only state 1 and
            // never state 9 in the same frame.
            if (character.controller.State.IsGrounded)
            {
                character.SetCurrentState(1);
                return;
            }

            // TestSide 0 ends the climb; if up is held, an upward force of miniJumpForceAtTop (2
            // by default) is set before switching to state 9.
            if (character.controller.TestSide() == 0 && !character.controller.State.IsGrounded)
            {
                if (character.verticalMove > 0)
                    character.controller.SetVerticalForce(miniJumpForceAtTop, Space.Self);

                character.SetCurrentState(9);
            }

            // When the character's down direction is more than 90 degrees from gravity, its
            // rotation is reset to 0.
            if (Vector2.Angle(-transform.up, Physics2D.gravity) > 90)
            {
                character.controller.SetCharacterRotation(0, true);
            }
        }

        public override void onFixedUpdate()
        {
        }

        public override void VerticalMovement()
        {
            base.VerticalMovement();

            // ySpeed is read once, before this frame's force is added, so the particle check and
            // the climbSpeed cap both use that earlier value.
            float ySpeed = character.controller.Speed.y;
            // Play the dust particles
            PlayClimbSoundsAndParticles(ySpeed);

            // manage character up/down movement
            if (Mathf.Abs(ySpeed) < climbSpeed && character.verticalMove != 0)
            {
                // Force is only added while the speed is below climbSpeed; with acceleration 0.3,
                // full up input and 60 fps, each frame adds 0.3 × 1/60 = 0.005.
                character.controller.AddVerticalForce(character.verticalMove * acceleration * Time.deltaTime, Space.Self);
            }

            // WallWalk still holds last frame's input, so this catches the frame input is released
            // and sets the force to ClimbedWallSpeed.
            if (character.BehaviorState.WallWalk != 0 && character.verticalMove == 0)
            {
                character.Controller.SetForce(character.Controller.ClimbedWallSpeed, Space.Self);
            }

            // Stored after use so the next frame can detect a release; PlayClimbSoundsAndParticles
            // runs earlier, so sounds follow the previous frame's direction.
            character.BehaviorState.WallWalk = character.verticalMove;
        }

        private void PlayClimbSoundsAndParticles(float ySpeed)
        {
            // Climbing up plays no sound, moving down plays the slide sound, and no input clears
            // the wall sound.
            if (character.BehaviorState.WallWalk > 0)
            {
            }
            else if (character.BehaviorState.WallWalk < 0)
            {
                // Sliding down
                character.FXPlaySlideSound();
            }
            else
            {
                // Idle on wall
                character.CleanSfxWall();
            }

            // Particles play only while falling faster than gripFxSpeedStart; with 0.3, a ySpeed
            // of -0.5 plays them and -0.2 stops them. The isPlaying checks call Play or Stop only
            // on a change.
            if (ySpeed > -gripFxSpeedStart)
            {
                if (climbParticles.isPlaying)
                    climbParticles.Stop();
            }
            else if (!climbParticles.isPlaying)
            {
                climbParticles.Play();
            }
        }


        public override void onExit(ICharacterControllerState toState)
        {
            if (isExiting)
                return;

            base.onExit(toState);

            climbParticles.Stop();
            // Gravity is restored here, since entry turned it off.
            character.Controller.ActivateGravity(true);

            character.SwitchState(toState);
            character.BehaviorState.WallClimb = false;
            character.BehaviorState.WallWalk = 0;
            character.CleanSfxWall();
        }


        public override void onClear()
        {

        }

        public override bool canGoTo(int id)
        {
            // Ground state 1 needs the character grounded, and state 9 needs TestSide to report 0.
            return (id == 1 && character.IsGrounded()) ||
                (id == 9 && character.controller.TestSide() == 0) ||
                (id == 6) ||
                (id == 3)
            ;
        }
    }
}
