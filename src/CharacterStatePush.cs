/*
 * Runs the pushing state, whose id is 19. Entry zeroes forces and sets the horizontal-move
 * delegate to PushMovement, which applies normalizedHorizontalSpeed × PushForce. Updates return to
 * state 1 once the controller stops reporting IsPushing. About every 0.1 s, fixed updates measure
 * the distance moved since the last sample. They set the animator speed from that distance and
 * toggle the push sound.
 */
using UnityEngine;
using System;
using Renvevo;

public class CharacterStatePush : CharacterControl.Renvevo.CharacterControllerState {
    public const float ANIM_SPEED_CORRECTION = 0.4f;
    public const float INTERVAL_BETWEEN_ANIM_SPEED_UPDATES = 0.1f;

    [Header("push state properties")]
    public float PushForce = 3f;

    private float timeOfLastAnimSpeedChange = -1;
    private Vector2 playerPosition;


    private void Awake() {
        _identifier = 19;
    }

    public override void onInit() {
        base.onInit();
    }

    public override void onEnter(CharacterControl.Renvevo.ICharacterControllerState fromState) {
        if (isOpening)
            return;

        base.onEnter(fromState);
        character.Controller.SetHorizontalForce(0, false, Space.Self);
        character.Controller.SetVerticalForce(0, Space.Self);

        doHorizontalMove = PushMovement;

        // The sampling baseline starts at entry, so the first measurement covers the time since
        // entering.
        timeOfLastAnimSpeedChange = Time.time;
        playerPosition = character.transform.position;

    }

    protected void PushMovement() {
        // While NeedsSpeedReset is set, no push force is applied.
        if (character.BehaviorState.NeedsSpeedReset)
            return;

        float force = character.normalizedHorizontalSpeed * PushForce;
        character.controller.SetHorizontalForce(force, true, Space.Self);
    }

    public override void onUpdate() {
        HorizontalMovement();
        VerticalMovement();

        character.Falling();

        if (!character.controller.State.IsPushing) {
            character.SetCurrentState(1);
        }
    }

    public override void onFixedUpdate() {
        if (Time.time - timeOfLastAnimSpeedChange >= INTERVAL_BETWEEN_ANIM_SPEED_UPDATES) {
            UpdateAnimSpeed();
        }
    }

    public override void onExit(CharacterControl.Renvevo.ICharacterControllerState toState) {
        if (isExiting)
            return;

        base.onExit(toState);

        // UpdateAnimSpeed can leave the animator at any speed, including 0, so exit restores
        // normal speed.
        character.animator.speed = 1f;

        character.SwitchState(toState);
        character.CleanSfxPush();
    }


    public override void onClear() {

    }

    public override bool canGoTo(int id) {
        return ((id == 1) && character.IsGrounded()) ||
            (id == 4 && character.controller.State.IsGrounded) ||
            (id == 9) ||
            (id == 6) ||
            (id == 3)
        ;
    }



    private void UpdateAnimSpeed() {
        float distanceMoved = Vector2.Distance(character.transform.position, playerPosition);
        float charSpeed = distanceMoved / (Time.time - timeOfLastAnimSpeedChange);
        // Speed is divided by PushForce × 0.4 and rounded to one decimal; with PushForce 3, moving
        // 0.12 in 0.1 s gives 1.2 / 1.2, so the animator speed is 1.0.
        float newAnimSpeed = (float)Math.Round(charSpeed / (PushForce * ANIM_SPEED_CORRECTION), 1);

        // When the character has not moved, the push sound is cleared and the animator speed
        // becomes 0.
        if (charSpeed == 0) {
            character.CleanSfxPush();
        } else {
            character.FXPlayPushSound();
        }

        character.animator.speed = newAnimSpeed;

        // The baseline time and position are reset, so each sample measures only the latest
        // interval.
        timeOfLastAnimSpeedChange = Time.time;
        playerPosition = character.transform.position;
    }
}
