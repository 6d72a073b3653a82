/*
 * Drives the profile panel. It shows the username, currencies and level, and a countdown to the
 * next daily quest refresh at midnight. Awake stores the viewport's starting bottom offset and
 * asks Main to load the profile. Each later enable clears the generated children under bottomPart,
 * restores that offset and loads the profile again. Hide closes the panel and brings back the
 * editor UI and camera effects when an editor is present.
 */
using UnityEngine;
using UnityEngine.UI;
using Renvevo.Api;
using System;

namespace Renvevo.Old
{
    public class MenuProfil : MonoBehaviour
    {
        public static MenuProfil instance;

        public Text username;

        /*Quest*/
        public Quest firstQuest;
        public Quest secondQuest;
        public Quest thirdQuest;
        public Text timerText;
        public Text firstDataText;
        public Text secondDataText;
        public Text thirdDataText;
        public GameObject levelStatPrefab;
        public GameObject bottomPart;
        public RectTransform topPartRect;
        public RectTransform scrollViewport;
        /*Daily quest*/
        public DailyQuestUI firstQuestUI;
        public DailyQuestUI secondQuestUI;
        public DailyQuestUI thirdQuestUI;

        /*Profile Info*/
        public Text softCurrencyText;
        public Text hardCurrencyText;
        public Text level;
        public Image xpBar;


        private float startHeightScrollView;

        void Awake()
        {
            instance = this;
            // Stored so Clear can restore the viewport after generated content has moved it.
            startHeightScrollView = scrollViewport.offsetMin.y;
            Main.LoadProfile(null);
        }

        private int nextDailyRefresh;
        private bool isFirstLaunch = true;
        void Start()
        {
            DateTime today = DateTime.Today; /* Date of today */

            // Seconds from 1970-01-01 to today's local midnight, with the local date treated as if
            // it were UTC.
            nextDailyRefresh = (Int32)today.Subtract(new DateTime(1970, 1, 1)).TotalSeconds;

            // On the first enable, OnEnable runs before Start while this flag is still true, so
            // the first enable skips Clear and the extra profile load.
            isFirstLaunch = false;
        }

        #region TIMER
        void Update()
        {
            int timestampNow = (Int32)System.DateTime.Now.Subtract(new DateTime(1970, 1, 1)).TotalSeconds;
            // Time left until the next midnight. For example, at 18:00 the value is 86400 minus
            // 64800, which is 21600, shown as 06:00:00.
            timerText.text = System.TimeSpan.FromSeconds(86400 + nextDailyRefresh - timestampNow).ToString();
        }

    

        #endregion
        #region FILL CALLBACKS
        /*Quest Callback*/

        public void PickDailyQuestReward()
        {
        }
        #endregion

        #region FILL DATA
        //Init element about user
        public void Init()
        {
            // username and level are set unconditionally; the two currency texts are optional.
            username.text = Main.UserData.username;
            if (softCurrencyText != null)
            {
                softCurrencyText.text = Main.UserData.profile.softCurrency.ToString();
            }
            if (hardCurrencyText != null)
            {
                hardCurrencyText.text = Main.UserData.profile.hardCurrency.ToString();
            }
            level.text = Main.UserData.profile.level.ToString();
        }

        /// Fill the quest part
        private void FillQuests()
        {
        }

        //Method to fill informations of profile
        private void FillProfileInfo()
        {
        }
        #endregion

        /*EXIT------*/
        void Clear()
        {
            int nbElem = bottomPart.transform.childCount;
            // Destroy takes effect at the end of the frame, so childCount and the indices stay
            // valid throughout the loop.
            for (int i = 0; i < nbElem; i++)
            {
                Destroy(bottomPart.transform.GetChild(i).gameObject);
            }
            Vector2 vec = scrollViewport.offsetMin;
            vec.y = startHeightScrollView;
            scrollViewport.offsetMin = vec;
        }

        void OnEnable()
        {
            // Called with false when the panel opens and with true in Hide.
            if (CreateMenuManager.instance != null)
                CreateMenuManager.instance.UpdateCoins(false);
            if (!isFirstLaunch)
            {
                Clear();
                Main.LoadProfile(null);
            }
        }

        public void Hide()
        {
            gameObject.SetActive(false);
            // The editor UI and camera effects are turned back on only when an edit GUI exists.
            if (GuiEditManager.Instance != null)
            {
                GuiEditManager.Instance.ui.gameObject.SetActive(true);
                GuiEditManager.Instance.buildCanvas.SetActive(true);
                MainManager.instance.cameraEdit.GetComponent<OutlineEffect>().enabled = true;
                MainManager.instance.cameraEdit.GetComponent<Bloom>().enabled = true;
                MainManager.instance.cameraEdit.GetComponent<Vignetting>().enabled = true;
                MainManager.instance.cameraEdit.GetComponent<SunShafts>().enabled = true;
            }
            if (CreateMenuManager.instance != null)
                CreateMenuManager.instance.UpdateCoins(true);
        }

        public void HideBtnRefresh()
        {
            firstQuestUI.btnRefresh.SetActive(false);
            secondQuestUI.btnRefresh.SetActive(false);
            thirdQuestUI.btnRefresh.SetActive(false);
        }

        /*UTILS---*/
        public static bool IsVisible()
        {
            // activeSelf ignores the parents, so the panel counts as visible even if an inactive
            // parent hides it.
            return instance != null && instance.gameObject.activeSelf;
        }
    }
}
