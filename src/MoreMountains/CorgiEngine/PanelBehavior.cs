/*
 * A sign whose sprite follows its Health. Start and ResetSprite show sprites[CurrentHealth - 1],
 * so health 3 shows the third sprite. Health below 1, or above the number of sprites, falls back
 * to sprites[6], which needs at least seven entries in the list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MoreMountains.CorgiEngine
{
    public class PanelBehavior : LevelObjectBehavior
    {
        public enum Image
        {
            RightArrow,
            SpaceKey,
            EKey,
            Climbing,
            Edit,
            Bumper,
            Danger,
            Code,
            StoneBlock,
            Mine,
            WoodBox
        }

        public List<Sprite> sprites;

        public Health health;

        public SpriteRenderer spriteRenderer;

        public void Start()
        {
            ResetSprite();
        }

        public void ResetSprite()
        {
            if (health.CurrentHealth > sprites.Count)
            {
                spriteRenderer.sprite = sprites[6];
            }
            else if (health.CurrentHealth < 1)
            {
                spriteRenderer.sprite = sprites[6];
            }
            else
            {
                spriteRenderer.sprite = sprites[health.CurrentHealth - 1];
            }
        }
    }
}
