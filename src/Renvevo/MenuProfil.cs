/*
 * Fills the profile screen from two chained server requests. OpenScreen shows the screen and loads
 * the user data. Its callback copies profile, statistics and achievements into the shared
 * Main.UserData and stores the rank list in Main.ranks. Only then does it request the mission
 * previews, whose callback passes the mission count to BuildScreen. The loader is turned off on a
 * failed stats load and once the mission previews answer.
 */
namespace Renvevo{
    using System.Collections.Generic;
    using Renvevo.Achievement;
    using Renvevo.Api;
    using Renvevo.Level;
    using MoreMountains.CorgiEngine;
    using UnityEngine ;
    using UnityEngine.UI;
    using static Renvevo.Api.ApiConnection.Ranks;

    public class MenuProfil : Singleton<MenuProfil>
    {
        public Text         NbObjectCollectionText;
        public Text         NbLevelPlayByOthers ;
        public Text         NbLevelSucceed      ;
        public Text         NbTutoSucceed       ;
        public Text         Username            ;
        public Text         HardCurrency        ;
        public Text         SoftCurrency        ;
        public SelectDivisionRank   rank ;
        public AppearenceSwitcher   Character ;
        public Canvas               canvas;
        public CharacterCustomizationManager ccm;

        private List<LevelObject>   listLevelObject = null;

        public void OpenScreen()
        {
            // The loader stays on until the mission preview callback builds the screen or loading fails.
            Loader.Enable();
            // Points the canvas at the current main camera, which Screen Space - Camera and World
            // Space canvases use to render and take input.
            canvas.worldCamera = Camera.main;

            gameObject.SetActive(true);

            ccm.Initialize();

            ApiConnection.RenvevoLoadData(CallbackLoadStats);
        }

        private void CallbackLoadStats(object dataFromServer, int errorCode = -1)
        {
            if(dataFromServer == null)
            {
                ServerDebug.Instance.Print("Wrong data for Statistics" , ServerDebug.LogType.ERROR);
                Loader.Disable();
                return ;
            }

            // The stats payload is an object array: slot 0 holds the UserData and slot 6 the rank
            // list, and the casts throw if other types arrive there.
            var data = (object[])dataFromServer;
            var userData = (UserData)data[0];
            List<Data> rankList = (List<Data>)data[6];

            Main.UserData.profile           = userData.profile;
            Main.UserData.statistics        = userData.statistics;
            Main.UserData.playerAchievements= userData.playerAchievements;
            Main.ranks = rankList;
            // Runs after playerAchievements is assigned so the achievement manager starts from the
            // fresh data.
            Singleton<AchievementManager>.Instance.Initialize();
            ApiConnection.LevelMissionLoadAllPreview(CallbackLoadAllMissionPreview);

            // Without a SelectDivisionRank link the rank widget is skipped and only logged, and
            // the rest of the screen still builds.
            if(rank != null ) rank.Initialization(userData.profile.rank, userData.profile.honor, rankList);
            else Debug.Log("link for ranking is missing");
        }

        private void CallbackLoadAllMissionPreview(object dataListFromServer, int errorCode = -1)
        {
            // The loader goes off as soon as the previews answer, even if they are missing.
            Loader.Disable();
            List<LevelData>     missionList   = (List<LevelData>)dataListFromServer;
            if(missionList == null)
            {
                ServerDebug.Instance.Print("Wrong data for Mission preview" , ServerDebug.LogType.ERROR);
                return ;
            }

            BuildScreen(missionList.Count);
        }

        public void BuildScreen(int nbTotalMission)
        {
            // The collectable object list is built once and kept for later openings of the screen.
            if(listLevelObject == null ) InitializeListObject();

            // Shows owned inventory items against every distinct collectable object, e.g. 12 owned
            // of 80 gives "12/80".
            NbObjectCollectionText.text = Main.UserData.inventory.Count + "/" + listLevelObject.Count;
            NbLevelSucceed.text =  Main.UserData.statistics.nbLevelSucceed.ToString();
            NbLevelPlayByOthers.text =  Main.UserData.statistics.nbTimeLevelPlayedByOtherPlayer.ToString();

            // Percentage of missions succeeded, e.g. 10 of 40 gives 100/40*10 = "25.00%"; none without missions.
            NbTutoSucceed.text = (nbTotalMission > 0 ? (100.0f / nbTotalMission) * Main.UserData.statistics.nbMissionLevelSucceed : 0f).ToString("F2") + "%" ;

            Username.text = Main.UserData.username;
            HardCurrency.text = Main.UserData.profile.hardCurrency.ToString();
            SoftCurrency.text = Main.UserData.profile.softCurrency.ToString();
            Loader.Disable();

        }

        /// <summary>
        /// Collects OBJECT, BONUS, IA and DECO bricks from every universe list in Main.LevelObject,
        /// and Contains makes each add a linear scan.
        /// </summary>
        private void InitializeListObject()
        {
            listLevelObject = new List<LevelObject>();

            for(int i = 0; i < Main.LevelObject.Length ; i++)
            {
                for(int j = 0 ; j < Main.LevelObject[i].Count ; j++)
                {
                    LevelObject o = Main.LevelObject[i][j];
                    // An object of several universes is in each of their lists and counts once.
                    if(  (o.type == BrickType.OBJECT 
                       || o.type == BrickType.BONUS 
                       || o.type == BrickType.IA 
                       || o.type == BrickType.DECO)
                       && !listLevelObject.Contains(o))
                    {
                        listLevelObject.Add(o);
                    }
                }
            }
        }

        public void HideProfile()
        {
            Singleton<SoundManager>.Instance.PlaySound(Singleton<MusicManager>.Instance.sfxClose , transform.position );
            gameObject.SetActive(false);
        }

        public static bool IsVisible()
        {
            // False when no MenuProfil singleton exists or its GameObject is inactive, so
            // HideProfile makes it false.
            return Singleton<MenuProfil>.Instance != null && Singleton<MenuProfil>.Instance.gameObject.activeSelf;
        }
    }
}
