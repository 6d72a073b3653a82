/*
 * Shows the player's health as a row of heart images and animates each heart whose state changes.
 * Update waits until GameManager.Player exists, then calls Initialize once to build one heart per
 * maximum health point. After that it compares CurrentHealth with the last drawn value. When they
 * differ, MajLife walks the hearts and passes each one that must flip to modifyLife.
 */
using System.Collections.Generic;
using Renvevo;
using UnityEngine;
using UnityEngine.UI;

namespace MoreMountains.CorgiEngine
{
    public class HealthBar : Singleton<HealthBar>
    {
        public Transform hearthContainer;
                public GameObject heartPrefab;
        public Sprite heartFull;
        public Sprite heartEmpty;

        List<Image> hearthList = new List<Image>();
        /// <summary>
        /// Runs parallel to hearthList and records whether each heart is currently shown, so only
        /// hearts that change get animated.
        /// </summary>
        List<bool> hearthListState = new List<bool>();

        private int lastHealth;
        protected CharacterBehavior _character;

        public void Initialize()
        {
            hearthList = new List<Image>();
            hearthListState = new List<bool>();
            // Removes the hearts left by any earlier call before the row is rebuilt.
            int children = hearthContainer.childCount;
            for (int i = children - 1; i >= 0; --i)
            {
                Destroy(hearthContainer.GetChild(i).gameObject);
            }
            _character = GameManager.Player;
            if (_character == null)
            {
                return;
            }
            for (int i = 0; i < _character.DefaultBehaviorParameters.MaxHealth; i++)
            {
                GameObject heart = Instantiate(heartPrefab, hearthContainer);
                hearthList.Add(heart.GetComponent<Image>());
                hearthListState.Add(true);
                hearthList[i].enabled = true;
            }

            // Matches the all-shown hearts, so a player below maximum health is redrawn on the
            // next Update.
            lastHealth = _character.DefaultBehaviorParameters.MaxHealth;
        }

        protected virtual void Update()
        {
            if (_character == null)
            {
                _character = GameManager.Player;
                if (_character == null)
                {
                    return;
                }
                Initialize();
            }
            if (lastHealth != _character.CurrentHealth)
            {
                MajLife(_character.CurrentHealth);
            }
        }

        protected void MajLife(int newLife)
        {
            for (int i = 0; i < _character.DefaultBehaviorParameters.MaxHealth; i++)
            {
                // Heart i stays full while i is below the health, so with 3 of 5, hearts 0–2 show
                // and hearts 3–4 hide.
                bool newShow = i < newLife;
                bool oldShow = hearthListState[i];

                if (newShow != oldShow)
                {
                    modifyLife(i, newShow);
                }
            }
            lastHealth = newLife;
        }

        void modifyLife(int index, bool isShow)
        {
            FxCreator.AddFX(null, hearthList[index].transform.position, null, "SoftFightAction");


            // Hidden hearts shrink to zero instead of changing sprite, over 0.3 s with an
            // overshooting ease.
            float scale = isShow ? 1 : 0;
            iTween.ScaleTo(hearthList[index].gameObject, iTween.Hash("x", scale, "y", scale, "z", scale, "time", .3, "easetype", iTween.EaseType.easeOutBack));
            hearthListState[index] = isShow;
        }

    }
}
