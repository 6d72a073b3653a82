/*
 * Activates the TogglableEntity on the same object when a Player-tagged collider enters, and
 * mirrors its state in the sprite: spriteOn at full opacity when active, a dimmed spriteOff when
 * inactive. With a positive ActivationTime, a coroutine deactivates it after that many seconds.
 * ResetBehavior, the toggle handling and OnDestroy all use the entity that Start fetches and
 * subscribes to.
 */
using Renvevo;
using Renvevo.Level;
using System.Collections;
using UnityEngine;

namespace MoreMountains.CorgiEngine
{
    public class TriggerRune : LevelObjectBehavior
    {
        public float ActivationTime;
        public SpriteRenderer spriteRenderer;
        public Sprite spriteOn;
        public Sprite spriteOff;

        private Coroutine coroutine;

        private TogglableEntity activable;

        public void Start()
        {
            activable = gameObject.GetComponent<TogglableEntity>();
            activable.OnToggle += OnToggle;
        }

        public override void ResetBehavior()
        {
            base.ResetBehavior();

            activable.Reset();
        }

        private void OnTriggerEnter2D(Collider2D collision)
        {
            if (collision.CompareTag("Player"))
            {
                activable.Activate();
                if (ActivationTime > 0)
                    coroutine = StartCoroutine(StayActivatedFor(ActivationTime));
            }
        }

        private IEnumerator StayActivatedFor(float seconds)
        {
            yield return new WaitForSeconds(seconds);
            activable.Deactivate();
        }

        private void OnToggle(bool activating)
        {
            if (activating == true)
            {
                spriteRenderer.sprite = spriteOn;
                // Activation stops the stored timer. Activate raises the event only on a real
                // change, so entering again while active leaves the old timer running and starts a
                // second one.
                if (coroutine != null)
                    StopCoroutine(coroutine);
                spriteRenderer.color = new Color(1f, 1f, 1f, 1f);
            }
            else
            {
                spriteRenderer.sprite = spriteOff;
                spriteRenderer.color = new Color(0.9f, 0.9f, 0.9f, 0.9f);
            }
        }

        public void OnDestroy()
        {
            activable.OnToggle -= OnToggle;
        }
    }
}
