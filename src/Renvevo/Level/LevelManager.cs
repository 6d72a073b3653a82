/*
 * Runs one level scene. On Awake it prepares the universe's object catalogue, the level bounds and
 * the root objects; on Start it picks a creation or load state from Settings.state. After that, a
 * nested state machine moves between edit, play, play-test, god, adventure and tutorial modes
 * through paired Initialize/Exit methods. Entering a play mode snapshots ground and pipe data into
 * Settings.levelData, and leaving it rebuilds the level from that snapshot and from the stored
 * object lists. Static Create, Load and Delete methods place and remove objects on GridManager
 * tiles while keeping inventory or Adventure stock, undo memory and server copies in step. A
 * coroutine chain shows dialog bubbles: one shared bubble that a new call interrupts, or
 * independent bubbles that follow an entity.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Analytics;

using MoreMountains.CorgiEngine;
using DG.Tweening;
using I2.Loc;
using Renvevo.Utilities;

using Common = Renvevo.Utilities.Common;
using static ContentFonction;


namespace Renvevo.Level
{
    public class LevelManager : Singleton<LevelManager>
	{
		#region EVENTS
		/// <summary>
		/// Signature shared by the three mode-entry events. Handlers take no arguments and read
		/// what they need from the static properties.
		/// </summary>
		public delegate void LevelManagerHandlerEvent();


		/// <summary>
		/// Raised near the end of PlayInitialize, after objects are activated and block chains
		/// initialised but before the player is set up.
		/// </summary>
		public static event LevelManagerHandlerEvent OnEnterPlayMode;
        /// <summary>
        /// Raised by PlayTestInitialize and also by AdventureInitialize, so listeners see Adventure
        /// entry the same way as a play test.
        /// </summary>
        public static event LevelManagerHandlerEvent OnEnterPlayTestMode;
        /// <summary>
        /// Raised by EditInitialize after the grid is displayed, unless the early return for
        /// tutorial edit step 0 skipped the method.
        /// </summary>
        public static event LevelManagerHandlerEvent OnEnterEditMode;

		#endregion


		#region FIELDS

        /// <summary>
        /// False from the start of any dialog coroutine until the end of its WaitAfterWriting. One
        /// flag covers every bubble, shared or independent, so whichever bubble finishes last sets
        /// it back to true.
        /// </summary>
        [HideInInspector] public bool DoneDrawText = true;

        /// <summary>
        /// rootEdit and rootPlay are the mode roots toggled by each state's Initialize and Exit:
        /// edit-like states show rootEdit, and play-like states show rootPlay.
        /// </summary>
        public GameObject rootEdit;
		public GameObject rootPlay;
		
		[Space(5)]
		public CameraModeSwitcher cameraMode;

		/// <summary>
		/// Static so the static Load* methods and the server callback can switch states. It is
		/// rebuilt in Initialize on each Awake, so it always belongs to the newest LevelManager.
		/// </summary>
		private static LevelManagerStateMachine sm;

		/// <summary>
		/// Holds the Time.time at which PlayInitialize ran, until LevelFinished turns it into the
		/// elapsed play time.
		/// </summary>
		public static float levelTime;

		public static bool hasWon;

		/// <summary>
		/// Distance in world units from the speaking entity to its independent bubble, measured
		/// along world up at setup and against gravity afterwards.
		/// </summary>
		const float DIALOGBUBBLE_VERTICAL_OFFSET = 3f;

        private float skipDialogImageAlphaSpeed = 4f;
        /// <summary>
        /// Only the alpha changes, pulsed each frame in Update. SetupDialogPopup resets it to
        /// opaque white for each dialog.
        /// </summary>
        private Color skipDialogImageAlpha = Color.white;

        /// <summary>
        /// Independent bubbles, keyed by popup and valued by the entity they follow. Update moves
        /// or destroys them, and WaitAfterWriting removes each one when its dialog ends.
        /// </summary>
        private Dictionary<GameObject, Transform> independantPopups = new Dictionary<GameObject, Transform>();

        public GameObject CanvasGame;

        public GameObject MovableDialogBubblePrefab;

        /// <summary>
        /// Handles to one bubble's parts. Being a struct, it is copied on assignment, but each copy
        /// still refers to the same GameObject and components, so every copy of DefaultDialogBubble
        /// drives the one shared bubble.
        /// </summary>
        [Serializable]
        public struct DialogBubble
        {
            public GameObject Popup;
            public Text Text;
            public Image Image;
            public Image Thumbnail;
            public Image SkipImage;
            public CanvasGroup CanvasGroup;
        }

        public DialogBubble DefaultDialogBubble;

        public Sprite dialogPopupSkipDialogSpriteController;
        public Sprite dialogPopupSkipDialogSpriteKeyboard;

        /// <summary>
        /// Local position of the shared bubble, captured in InitUI. Each shared dialog starts from
        /// it and adds its own offset.
        /// </summary>
        private Vector3 defaultPosition;

        /// <summary>
        /// Typing speed used by DisplayLettersProgressively: about 23 letters per second, with at
        /// least one letter per frame.
        /// </summary>
        private const float lettersPerSecond = 23.333334f;
        /// <summary>
        /// Extra seconds waited after ',' or ';'; pauseDot is the pause after '.', during
        /// progressive display.
        /// </summary>
        private const float pauseComma = 0.07f;
        private const float pauseDot = 0.2f;
        /// <summary>
        /// Length in seconds of the CanvasGroup fade in and fade out of a bubble.
        /// </summary>
        private const float fadeTime = 0.3f;
        private const float waitAfterProgressive = 0.0f;

        /// <summary>
        /// Resources subfolder under Adventure used for whole-bubble images, chosen in InitUI by
        /// platform.
        /// </summary>
        private string dialogImagesFolder;

        /// <summary>
        /// Time.time at which the current dialog may start its fade-out. DisplayTextInDialog sets
        /// it and WaitAfterWriting reads it. It is shared by all bubbles, so the latest dialog to
        /// set it wins.
        /// </summary>
        private float timeToWait = 0.0f;
        /// <summary>
        /// Coroutine of the latest shared-bubble dialog, stopped by the next shared DrawDialog.
        /// </summary>
        Coroutine coroutine;

        #endregion


        #region ENUM

        /// <summary>
        /// Current mode as seen by gameplay code. Each state's Initialize sets it, most Exit
        /// methods reset it to None, and InitializeLast sets it before the first switch.
        /// </summary>
        public enum LevelState
        {
            None,
            Edit,
            PlayTest,
            Play,
            God,
            Adventure,
            Tutorial
        }

        #endregion


        #region PROPERTIES

        /// <summary>
        /// Catalogue of placeable objects for this level's universe, including customised copies,
        /// sorted by inventory position. The first instance of entry 0 has its child 0 hidden
        /// during play.
        /// </summary>
        public static List<LevelObject> LevelObjectCur { get; private set; }
        
        public static GameObject GroundPrefab { get; set; }
        
        /// <summary>
        /// Parent for temporary objects created during play. Its children are destroyed when a play
        /// test or adventure ends and when the level is reset.
        /// </summary>
        public static Transform RootTemp { get; private set; }
        
        /// <summary>
        /// Parent of every placed object's GameObject, passed to LevelObjectInstance on creation
        /// and on rebuild.
        /// </summary>
        public static Transform RootElement { get; private set; }
        
        public static LevelState State { get; private set; }
        
        /// <summary>
        /// Level extent from (0,0) to (levelWidth, levelHeight) on z = 0, recomputed whenever a
        /// level is initialised or created.
        /// </summary>
        public static Bounds Bounds { get; private set; }
        
        /// <summary>
        /// Found by the name GeneralCanvasIngame in Initialize; it stays null if the scene has no
        /// such object.
        /// </summary>
        public static GameObject GeneralCanvas { get; private set; }
        
        /// <summary>
        /// Each read increments Settings.levelData.elementCounter and returns the new value, so
        /// reading twice uses up two ids. A counter at 41 yields 42.
        /// </summary>
        public static int NewElementID {
			get {
				LevelData levelData = Settings.levelData;
				++levelData.elementCounter;
				return levelData.elementCounter;
			}
		}
		
		/// <summary>
		/// Set to a new empty list in Initialize.
		/// </summary>
		public static List<LevelGround.Object> LevelGroundObjectToCreate { get; private set; }
		
		public static List<LevelGround.Object> LevelGroundObjectToDelete { get; private set; }
        
        #endregion


        #region STATEMACHINE

        /// <summary>
        /// Wraps each mode as a State whose Initialize and Exit forward to the matching
        /// LevelManager method, which keeps the mode logic on the MonoBehaviour. The machine starts
        /// in None.
        /// </summary>
        public class LevelManagerStateMachine : StateMachine
		{
			public LevelManagerStateMachine(LevelManager val_owner)
			{
				none = new None(val_owner);
				levelCreate = new LevelCreate(val_owner);
				levelLoad = new LevelLoad(val_owner);
				edit = new Edit(val_owner);
				play = new Play(val_owner);
				playTest = new PlayTest(val_owner);
				god = new God(val_owner);
                adventure = new Adventure(val_owner);
                tutorial = new Tutorial(val_owner);

                StateCur = none;
			}
			
			
			public None none;
			public LevelCreate levelCreate;
			public LevelLoad levelLoad;
			public Edit edit;
			public Play play;
			public PlayTest playTest;
			public God god;
            public Adventure adventure;
            public Tutorial tutorial;
			
			/// <summary>
			/// Idle state with no Initialize or Exit overrides of its own.
			/// </summary>
			public class None : State
			{
				LevelManager owner;
				public None(LevelManager val_owner) { owner = val_owner; }
			}
			public class LevelCreate : State
			{
				LevelManager owner;
				public LevelCreate(LevelManager val_owner) { owner = val_owner; }
				public override void Initialize() { owner.LevelCreateInitialize(); }
				public override void Exit() { owner.LevelCreateExit(); }
			}
			public class LevelLoad : State
			{
				LevelManager owner;
				public LevelLoad(LevelManager val_owner) { owner = val_owner; }
				public override void Initialize() { owner.LevelLoadInitialize(); }
				public override void Exit() { owner.LevelLoadExit(); }
			}
			public class Edit : State
			{
				LevelManager owner;
				public Edit(LevelManager val_owner) { owner = val_owner; }
				public override void Initialize() { owner.EditInitialize(); }
				public override void Exit() { owner.EditExit(); }
			}
			public class Play : State
			{
				LevelManager owner;
				public Play(LevelManager val_owner) { owner = val_owner; }
				public override void Initialize() { owner.PlayInitialize(); }
				public override void Exit() { owner.PlayExit(); }
			}
			public class PlayTest : State
			{
				LevelManager owner;
				public PlayTest(LevelManager val_owner) { owner = val_owner; }
				public override void Initialize() { owner.PlayTestInitialize(); }
				public override void Exit() { owner.PlayTestExit(); }
			}
			public class God : State
			{
				LevelManager owner;
				public God(LevelManager val_owner) { owner = val_owner; }
				public override void Initialize() { owner.GodInitialize(); }
				public override void Exit() { owner.GodExit(); }
			}
			public class Adventure : State
			{
				LevelManager owner;
				public Adventure(LevelManager val_owner) { owner = val_owner; }
				public override void Initialize() { owner.AdventureInitialize(); }
				public override void Exit() { owner.AdventureExit(); }
			}
			public class Tutorial : State
			{
				LevelManager owner;
				public Tutorial(LevelManager val_owner) { owner = val_owner; }
				public override void Initialize() { owner.TutorialInitialize(); }
				public override void Exit() { owner.TutorialExit(); }
			}
		}

		#endregion


		#region UNITY METHODS

		/// <summary>
		/// Initialize runs in Awake, so the catalogue, bounds and roots exist before other objects'
		/// Start. The first state switch waits for Start.
		/// </summary>
		protected override void Awake()
		{
			base.Awake();
			Initialize();
		}
       
        /// <summary>
        /// Runs the first state switch after every scene object's Awake, then sets up the dialog
        /// image folder and the bubble's rest position.
        /// </summary>
        void Start()
        {
			InitializeLast();
            InitUI();
        }

        /// <summary>
        /// Must run before any shared dialog is drawn. It fixes the image folder by platform and
        /// records the shared bubble's resting local position.
        /// </summary>
        public void InitUI()
        {
            dialogImagesFolder = "DialogImgs";

            if (Singleton<MobileHelper>.Instance.IsPlatformMobile())
            {
                dialogImagesFolder = "DialogsImgsMobile";
            }

            defaultPosition = DefaultDialogBubble.Popup.transform.localPosition;
        }

        /// <summary>
        /// Starts a dialog. A shared dialog replaces the running one in DefaultDialogBubble and
        /// types its text letter by letter. An independent dialog gets its own bubble placed under
        /// entityStartingDialog's parent, shows its full text at once and runs alongside other
        /// dialogs. entityStartingDialog must be set when independantPopup is true, because its
        /// parent is read.
        /// </summary>
        public void DrawDialog(string inputText, float duration, Vector3 offset, float minDuration = 0f, Sprite thumbnail = null, bool isFrozen = false, 
            bool independantPopup = false, Transform entityStartingDialog = null)
        {
            bool progressiveDisplay = true;

            if (coroutine != null && !independantPopup)
            {
                StopCoroutine(coroutine);
            }

            // Shared bubble by default. The struct copy still points at the same scene objects.
            DialogBubble currentBubble = DefaultDialogBubble;

            if (independantPopup)
            {
                currentBubble = CreateNewDialogBubble(entityStartingDialog);
                progressiveDisplay = false;
            }

            // coroutine holds only the latest shared dialog; independent ones are never stopped.
            Coroutine started = StartCoroutine(DrawDialogAsync(currentBubble, inputText, duration, offset, minDuration, thumbnail, isFrozen, independantPopup, entityStartingDialog, progressiveDisplay));
            if (!independantPopup)
            {
                coroutine = started;
            }
        }

        public void Btn_PlayTest()
        {
            LoadPlayTest();
        }

		/// <summary>
		/// Pulses the skip hint while the shared bubble is visible, and keeps independent bubbles
		/// next to their entities.
		/// </summary>
		public void Update()
        {
            if (DefaultDialogBubble.Popup.activeInHierarchy)
            {
                // The factor sin*0.8+0.2 runs from -0.6 to 1, so the absolute value times 2 runs
                // from 0 to 2. At sin = -0.25 the hint is fully transparent; at sin = 1 the value
                // is 2.
                skipDialogImageAlpha.a = Mathf.Abs(Mathf.Sin(Time.time * skipDialogImageAlphaSpeed) * 0.8f + 0.2f) * 2.0f;

                DefaultDialogBubble.SkipImage.color = skipDialogImageAlpha;
            }

            // Loops over a copy because entries are removed in the body. Removing entries from a
            // dictionary while enumerating it directly throws.
            foreach (var kvp in new List<KeyValuePair<GameObject, Transform>>(independantPopups))
            {
                // A bubble is kept only outside Edit mode while its entity exists and is active.
                // Otherwise it is unregistered and destroyed at once.
                if (State != LevelState.Edit && kvp.Value != null && kvp.Value.gameObject.activeInHierarchy)
                {
                    // Placed against gravity: with default downward gravity the bubble sits 3
                    // units above the entity, and with gravity flipped upward it sits 3 units
                    // below.
                    kvp.Key.transform.localPosition = (Vector2)kvp.Value.transform.position + -Physics2D.gravity.normalized * DIALOGBUBBLE_VERTICAL_OFFSET;
                }
                else
                {
                    independantPopups.Remove(kvp.Key);
                    Destroy(kvp.Key);
                }
            }
        }

        /// <summary>
        /// Instantiates a movable bubble next to the speaker and finds its parts by the child names
        /// Text, Image, Thumbnail and SkipImage. The bubble stays hidden until SetupDialogPopup
        /// shows it and is registered in independantPopups so Update can track it.
        /// </summary>
        private DialogBubble CreateNewDialogBubble(Transform entityStartingDialog)
        {
            DialogBubble dialog = new DialogBubble();
            GameObject popup = Instantiate(MovableDialogBubblePrefab, entityStartingDialog.parent.transform);

            dialog.Popup = popup;
            dialog.Text = popup.transform.Find("Text").GetComponent<Text>();
            dialog.Image = popup.transform.Find("Image").GetComponent<Image>();
            dialog.Thumbnail = popup.transform.Find("Thumbnail").GetComponentInChildren<Image>();
            dialog.SkipImage = popup.transform.Find("SkipImage").GetComponent<Image>();
            dialog.CanvasGroup = dialog.Popup.GetComponent<CanvasGroup>();

            dialog.Popup.SetActive(false);

            independantPopups.Add(dialog.Popup, entityStartingDialog);

            return dialog;
        }

        /// <summary>
        /// Runs one dialog in order: sound, setup, fade in, text or image display, wait, fade out.
        /// inputText must be non-empty, because its first and last characters are read.
        /// </summary>
        private IEnumerator DrawDialogAsync(DialogBubble dialogBubble, string inputText, float duration, Vector3 offset, float minDuration, Sprite thumbnail,
            bool isFrozen, bool isIndependantPopup, Transform entityStartingDialog, bool progressiveDisplay)
        {
            DoneDrawText = false;

            // Counts every dialog started, shared or independent.
            LessonsManager.instance.NbTalk++;

            float startTime = Time.time;
            // If the bubble is already visible, for example when a shared dialog replaces one
            // still showing, only its content cross-fades. Otherwise the whole group fades in.
            bool fadeContent = dialogBubble.Popup.activeInHierarchy;
            // Text that starts and ends with '*' is treated as one image name, as in
            // "*ControlSpace*". Only the two ends are checked, so "*a* and *b*" also counts as a
            // single image named "a* and *b".
            bool isImage = inputText[0] == '*' && inputText[inputText.Length - 1] == '*';
            // Formatting runs before display, so inline image quads and their materials are ready
            // when the first letters appear.
            string formattedText = isImage ? string.Empty : FormatDialogText(dialogBubble, inputText);

           Singleton<MoreMountains.CorgiEngine.SoundManager>.Instance.PlaySound(Singleton<MusicManager>.Instance.sfxBubbleDialog, dialogBubble.Popup.transform.localPosition);

            SetupDialogPopup(dialogBubble, thumbnail, offset, isIndependantPopup, entityStartingDialog);

            // The steps run nested in this coroutine, so stopping it for a new dialog stops them too.
            yield return FadeDialogPopup(dialogBubble, fadeContent, isImage, inputText, formattedText, progressiveDisplay);
            yield return DisplayTextInDialog(dialogBubble, inputText, formattedText, duration, offset, minDuration, isFrozen, isImage, startTime, progressiveDisplay);
            
            yield return WaitAfterWriting(dialogBubble, isFrozen, isIndependantPopup);
        }

        /// <summary>
        /// Prepares a bubble before display: thumbnail, skip hint and position. The parameter named
        /// transform is the speaking entity and is used only for independent bubbles.
        /// </summary>
        private void SetupDialogPopup(DialogBubble dialogBubble, Sprite thumbnail, Vector3 positionOffset, bool isIndependantPopup, Transform transform)
        {
            if (thumbnail != null)
            {
                dialogBubble.Thumbnail.enabled = true;
                dialogBubble.Thumbnail.sprite = thumbnail;
            }
            else
            {
                dialogBubble.Thumbnail.enabled = false;
            }

            // Mobile and independent bubbles never show the skip hint. Elsewhere it shows outside
            // the level editor, with a controller or a keyboard sprite.
            if (Singleton<MobileHelper>.Instance.IsPlatformMobile() || isIndependantPopup)
            {
                
                dialogBubble.SkipImage.gameObject.SetActive(false);
            }
            else
            {
                bool isInLevelEditor = State == LevelState.Edit;

                dialogBubble.SkipImage.gameObject.SetActive(!isInLevelEditor);

                if (Singleton<ControllerSystem>.Instance.hasController)
                {
                    dialogBubble.SkipImage.sprite = dialogPopupSkipDialogSpriteController;
                }
                else
                {
                    dialogBubble.SkipImage.sprite = dialogPopupSkipDialogSpriteKeyboard;
                }
            }

            // Restarts the pulse from opaque white. Update overwrites the alpha on the next frame
            // while the bubble is visible.
            skipDialogImageAlpha = Color.white;

            dialogBubble.Popup.SetActive(true);

            if (isIndependantPopup)
            {
                // Initial placement uses world up; Update then repositions the bubble against
                // gravity each frame.
                dialogBubble.Popup.transform.localPosition = (Vector2)transform.position + Vector2.up * DIALOGBUBBLE_VERTICAL_OFFSET;
            }
            else
            {
                // Resets to the stored position before adding the offset. Two dialogs with offset
                // (0,2,0) both end 2 units above rest, not 4.
                dialogBubble.Popup.transform.localPosition = defaultPosition;
                dialogBubble.Popup.transform.localPosition += positionOffset;
            }
        }

        /// <summary>
        /// Swaps the bubble to the new content. When the bubble is already visible, text and image
        /// fade out over 0.15 s, the content changes, then it fades back. Otherwise the content is
        /// set while hidden and the CanvasGroup fades from 0 to 1 over fadeTime.
        /// </summary>
        private IEnumerator FadeDialogPopup(DialogBubble dialogBubble, bool fadeContent, bool isImage, string inputText, string formattedText, bool progressiveDisplay)
        {
            if (fadeContent)
            {
                dialogBubble.CanvasGroup.alpha = 1.0f;
                dialogBubble.Text.CrossFadeAlpha(0.0f, 0.15f, false);
                dialogBubble.Image.CrossFadeAlpha(0.0f, 0.15f, false);

                yield return new WaitForSeconds(0.15f);
            }

            // Exactly one of the text and image children is active, matching the kind of dialog.
            dialogBubble.Text.gameObject.SetActive(!isImage);
            dialogBubble.Image.gameObject.SetActive(isImage);

            if (isImage)
            {
                ShowImageInDialog(dialogBubble, inputText, fadeTime);

                dialogBubble.Image.CrossFadeAlpha(1.0f, 0.15f, false);
            }
            else
            {
                // Progressive text starts empty so DisplayLettersProgressively can fill it.
                // Non-progressive bubbles show the full formatted text now.
                dialogBubble.Text.text = progressiveDisplay ? string.Empty : formattedText;
            }

            // The image alpha is restored in the image branch above; here only the text needs its
            // cross-fade back after a replaced dialog.
            if (fadeContent)
            {
                dialogBubble.Text.CrossFadeAlpha(1.0f, 0.15f, false);
            }
            else
            {
                yield return FadeCanvasGroup(dialogBubble.CanvasGroup, 0.0f, 1.0f, fadeTime);
            }
        }

        /// <summary>
        /// Writes the text if needed, then sets timeToWait. Progressive text adds no wait after the
        /// last letter, while images and instant text wait for duration. Either way the dialog
        /// lasts at least minDuration from startTime. Example: started at 10 s, minDuration 4,
        /// typing done at 12 s gives timeToWait = max(12, 14) = 14.
        /// </summary>
        private IEnumerator DisplayTextInDialog(DialogBubble dialogBubble, string inputText, string formattedText, float duration, Vector3 offset,
            float minDuration, bool isFrozen, bool isImage, float startTime, bool progressiveDisplay)
        {
            float waitAfterWriting = 0.0f;

            if (progressiveDisplay && !isImage)
            {
                yield return DisplayLettersProgressively(dialogBubble, inputText, formattedText, isFrozen);
            }
            else
            {
                waitAfterWriting = duration;
            }

            timeToWait = Time.time + waitAfterWriting;

            float minTimeToWait = startTime + minDuration;

            if (minTimeToWait > timeToWait)
            {
                timeToWait = minTimeToWait;
            }
        }

        /// <summary>
        /// Types textToDisplay into the bubble frame by frame. Each frame shows as many letters as
        /// the elapsed time allows at lettersPerSecond, and at least one. After a 0.1 s frame that
        /// is ceil(23.33 × 0.1) = 3 letters. A skip input ends typing early.
        /// </summary>
        private IEnumerator DisplayLettersProgressively(DialogBubble dialogBubble, string inputText, string textToDisplay, bool isFrozen)
        {
            float lastTime = Time.time;
            string currentText = string.Empty;
            bool inputRegistered = false;

            while (textToDisplay.Length > 0 && !inputRegistered)
            {
                float pauseTime = 0.0f;

                // Elapsed time since the last batch. lastTime is reset after any punctuation
                // pause, so the pause itself does not release a burst of letters.
                float deltaTime = Time.time - lastTime;
                int nbLettersToDisplay = Mathf.Clamp(Mathf.CeilToInt(lettersPerSecond * deltaTime), 1, textToDisplay.Length);

                for (int i = 0; i < nbLettersToDisplay; ++i)
                {
                    // Checked before every letter, so a skip press is caught within the current
                    // frame's batch.
                    inputRegistered = IsSkipInputDetected(isFrozen);

                    if (inputRegistered)
                    {
                        // Shows inputText as given, not the formatted text. The outer loop then
                        // ends because inputRegistered is true.
                        currentText = inputText;

                        yield return new WaitForEndOfFrame();

                        break;
                    }

                    char currentChar = textToDisplay[0];

                    currentText += currentChar;
                    textToDisplay = textToDisplay.Remove(0, 1);

                    // Rich-text tags are copied whole, up to their '>', so no half tag is ever shown.
                    if (currentChar == '<')
                    {
                        // If no '>' follows, IndexOf returns -1, both calls below take zero
                        // characters, and only the '<' is shown.
                        int index = textToDisplay.IndexOf('>');

                        currentText += textToDisplay.Substring(0, index + 1);
                        textToDisplay = textToDisplay.Remove(0, index + 1);
                    }
                    else if (currentChar == '.')
                    {
                        // Ends this frame's batch at a full stop so the pause comes right after
                        // it. The next frame continues with the following letter.
                        pauseTime = pauseDot;

                        break;
                    }
                    else if (currentChar == ';' || currentChar == ',')
                    {
                        pauseTime = pauseComma;

                        break;
                    }
                }

                // The text is updated once per frame, after the whole batch, not once per letter.
                dialogBubble.Text.text = currentText;

                if (pauseTime > 0.0f)
                {
                    yield return new WaitForSeconds(pauseTime);
                }

                // Measured after the pause, so the next batch counts only frame time.
                lastTime = Time.time;

                yield return null;
            }
        }

        /// <summary>
        /// Holds the bubble until timeToWait, then fades it out. A shared bubble can be skipped
        /// early by input; an independent one waits the full time. Afterwards the independent popup
        /// is destroyed or the shared one hidden, and DoneDrawText is set.
        /// </summary>
        private IEnumerator WaitAfterWriting(DialogBubble dialogBubble, bool isFrozen, bool isIndependantPopup)
        {
            float lastTime;

            do
            {
                // Time is read before the yield, so the loop ends on the first frame that starts
                // at or after timeToWait. If timeToWait has already passed, it still waits one
                // frame.
                lastTime = Time.time;

                yield return null;

                if (!isIndependantPopup && IsSkipInputDetected(isFrozen))
                {
                    break;
                }
            } while (lastTime < timeToWait);

            yield return FadeCanvasGroup(dialogBubble.CanvasGroup, 1.0f, 0.0f, fadeTime);

            if (isIndependantPopup)
            {
                independantPopups.Remove(dialogBubble.Popup);
                Destroy(dialogBubble.Popup);
            }
            else
            {
                dialogBubble.Popup.SetActive(false);
            }

            DoneDrawText = true;
        }

        /// <summary>
        /// Loads the image named between the outer '*' marks from
        /// Resources/Adventure/&lt;dialogImagesFolder&gt;. For example, "*Jump*" becomes
        /// "Adventure/DialogImgs/Jump" on desktop. A missing texture leaves the Image with no
        /// sprite.
        /// </summary>
        private void ShowImageInDialog(DialogBubble dialogBubble, string inputText, float fadeTime)
        {
            if (Singleton<MobileHelper>.Instance.IsPlatformMobile())
            {
                ActivateButtonOnMobile(inputText);
            }

            Sprite sprite = null;
            Texture2D texture = Resources.Load<Texture2D>("Adventure/" + dialogImagesFolder + "/" + inputText.Substring(1, inputText.Length - 2));

            if (texture != null)
            {
                // The sprite covers the whole texture with a centred pivot.
                sprite = Sprite.Create(texture, new Rect(0.0f, 0.0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            }

            dialogBubble.Image.sprite = sprite;
        }
        
        /// <summary>
        /// On mobile, naming a control image also turns on the matching on-screen control.
        /// ControlRight turns on both arrows, ControlSpace jump, ControlS fire and ControlClimb the
        /// down arrow; other names change nothing.
        /// </summary>
        private void ActivateButtonOnMobile(string inputText)
        {
            string controlImageKey = inputText.Substring(1, inputText.Length - 2);

            if (controlImageKey == "ControlRight")
            {
                Singleton<MobileInputDisplayer>.Instance.EnableLeftArrow(true);
                Singleton<MobileInputDisplayer>.Instance.EnableRightArrow(true);
            }
            else if (controlImageKey == "ControlSpace")
            {
                Singleton<MobileInputDisplayer>.Instance.EnableJump(true);
            }
            else if (controlImageKey == "ControlS")
            {
                Singleton<MobileInputDisplayer>.Instance.EnableFire(true);
            }
            else if (controlImageKey == "ControlClimb")
            {
                Singleton<MobileInputDisplayer>.Instance.EnableDownArrow(true);
            }
        }

        /// <summary>
        /// Linear alpha tween driven by Time.time. Progress can pass 1 on the last frame: 0.32 s
        /// into a 0.3 s fade gives 1.067, so the final line pins alpha to the end value.
        /// </summary>
        private IEnumerator FadeCanvasGroup(CanvasGroup group, float alphaStartValue, float alphaEndValue, float fadeTime)
        {
            float startTime = Time.time;
            float progress = 0.0f;
            float diff = alphaEndValue - alphaStartValue;

            while (progress < 1.0f)
            {
                progress = (Time.time - startTime) / fadeTime;

                group.alpha = alphaStartValue + progress * diff;

                yield return null;
            }

            group.alpha = alphaEndValue;
        }

        /// <summary>
        /// On mobile a left mouse or touch release counts as a skip. Elsewhere the SkipDialog
        /// button counts, and SkipDialog2 counts only while the dialog is marked frozen.
        /// </summary>
        private bool IsSkipInputDetected(bool isFrozen)
        {
            if (Singleton<MobileHelper>.Instance.IsPlatformMobile())
            {
                return Input.GetMouseButtonUp(0);
            }

            return Input.GetButtonDown("SkipDialog") || (isFrozen && Input.GetButtonDown("SkipDialog2"));
        }

        /// <summary>
        /// Turns inline '*name*' marks into rich-text quad tags and gives the text renderer one
        /// material per image, in tag order. "Press *ControlSpace* to jump" splits into "Press ",
        /// "ControlSpace" and " to jump". It becomes "Press &lt;quad material=0 .../&gt; to jump",
        /// with material 0 textured from Adventure/DialogImgs/ControlSpace.
        /// </summary>
        private string FormatDialogText(DialogBubble dialogBubble, string text)
        {
            string[] splitText = text.Split(new char[] { '*' });
            int index = 0;
            string newText = string.Empty;
            MeshRenderer textMeshRenderer = dialogBubble.Text.GetComponent<MeshRenderer>();
            Material textMaterial = textMeshRenderer.material;
            List<Material> materials = new List<Material>();

            for (int i = 0; i < splitText.Length; ++i)
            {
                // Split removed the '*' marks, so every odd piece lay between two of them and is an
                // image name.
                if (i % 2 == 1)
                {
                    string texturePath = splitText[i];

                    // The tag's material index equals the position of newMaterial in the list
                    // assigned below, because index and Add advance together. The quad size
                    // follows the text's font size.
                    newText += "<quad material=" + index + " size=" + dialogBubble.Text.fontSize + " x=0.1 y=0.1 width=0.5 height=0.5 />";

                    // Copies the text material so each image gets its own texture without changing
                    // the source material.
                    Material newMaterial = new Material(textMaterial);
                    newMaterial.mainTexture = Resources.Load<Texture>("Adventure/DialogImgs/" + texturePath);

                    materials.Add(newMaterial);

                    ++index;

                    Debug.Log("Image " + index + ": " + texturePath);
                }
                else
                {
                    newText += splitText[i];
                }
            }

            // Replaces the renderer's whole material array with the image materials built here.
            textMeshRenderer.materials = materials.ToArray();

            return newText;
        }

        #endregion


        #region LEVEL LIFE

        /// <summary>
        /// Prepares the scene before any state runs. It clears local pipe and ground records, sets
        /// Bounds from the level size, picks the universe catalogue, resets its instance lists and
        /// loads sprites. It then adds customised prefabs and creates the two root objects.
        /// </summary>
        private void Initialize()
		{
            Loader.Disable();

			sm = new LevelManagerStateMachine(this);

			LevelGroundObjectToCreate = new List<LevelGround.Object>();

			LevelPipe.DeleteLocalAll();

			LevelGround.Object.DeleteLocalAll();

            LevelGround.GhostActive = 0;

			GeneralCanvas = GameObject.Find("GeneralCanvasIngame");

			// For a 50×20 level this gives min (0,0,0), max (50,20,0) and center (25,10,0). The
			// center line leaves the box unchanged once min and max are set.
			Bounds bnd = new Bounds(Vector3.zero, Vector3.one * 10);
			bnd.max = new Vector3(Settings.levelData.levelWidth, Settings.levelData.levelHeight, 0f);
			bnd.min = new Vector3(0, 0, 0);
			bnd.center = new Vector3(Settings.levelData.levelWidth / 2f, Settings.levelData.levelHeight / 2f, 0f);
			Bounds = bnd;

			// God mode, and levels without a universe (-1), use the universe from Settings instead
			// of the level's own.
			if (Settings.levelData.universe != -1 && Settings.state != Settings.State.God)
            {
                LevelObjectCur = Main.LevelObject[Settings.levelData.universe];
            }
			else
            {
                LevelObjectCur = Main.LevelObject[(int)Settings.universe];
            }

			// Only the current universe's instance lists are emptied here, before all universes
			// are initialised and load their sprites.
			for (int j = 0; j < LevelObjectCur.Count; j++)
            {
                LevelObjectCur[j].Instances = new List<LevelObjectInstance>();
            }

			for (int j = 0; j < Main.LevelObject.Length; j++)
            {
                LevelObject.InitializeAll(Main.LevelObject[j]);
            }

			for (int j = 0; j < Main.LevelObject.Length; j++)
			{
				for (int i = 0; i < Main.LevelObject[j].Count; i++)
				{
                    Main.LevelObject[j][i].SpriteLoadFromAtlas();
				}
			}

			// Each user-defined prefab becomes a copy of the uncustomised base object with the
			// same idBrickParent, which is then customised and appended to the catalogue.
			for (int i = 0; i < Main.UserData.elementPrefab.Count; i++)
			{
				LevelObject levelObject = new LevelObject(LevelObjectCur.Find((LevelObject x) => (x.idBrickParent == Main.UserData.elementPrefab[i].referenceID) && x.custom == null));
				levelObject.Customize(Main.UserData.elementPrefab[i]);
				LevelObjectCur.Add(levelObject);
			}

			// Sorting happens after the custom copies are added, so they take their inventory
			// slots among the base objects. Equal positions can end up in any order, because
			// List.Sort is not stable.
			LevelObjectCur.Sort((LevelObject x, LevelObject y) => x.positionInInventory.CompareTo(y.positionInInventory));

			// Terrain prefab path is built from the level's universe enum name (the settings universe
			// when the level has none) and theme number; a missing resource leaves GroundPrefab null.
			GroundPrefab = Resources.Load<GameObject>("Ferr2D/" + (Settings.levelData.universe != -1 ? (Universe)Settings.levelData.universe : Settings.universe).ToString() + "/Terrain" + Settings.levelData.theme);
			// New roots on each scene load: RootTemp collects temporary play objects, and
			// RootElement holds placed objects.
			RootTemp = new GameObject("RootTemp(Instanciated by LevelManager)").transform;
			RootElement = new GameObject("RootElement(Instanciated by LevelManager)").transform;
		}
		
		/// <summary>
		/// Maps Settings.state to the level state and enters creation or loading. Edit and God
		/// levels whose objectInstance[2] list is empty are built from scratch; every other case
		/// loads the stored level. Any other Settings.state leaves the machine in None.
		/// </summary>
		private void InitializeLast()
		{
			switch (Settings.state)
			{
				case Settings.State.Edit:
					State = LevelState.Edit;
					if (Settings.levelData.objectInstance[2].Count == 0)
						sm.Switch(sm.levelCreate);
					else
						sm.Switch(sm.levelLoad);
					break;

				case Settings.State.Play:
					State = LevelState.Play;
					sm.Switch(sm.levelLoad);
					break;

				case Settings.State.God:
					State = LevelState.God;
					if (Settings.levelData.objectInstance[2].Count == 0)
						sm.Switch(sm.levelCreate);
					else
						sm.Switch(sm.levelLoad);
					break;

                case Settings.State.Adventure:
                    State = LevelState.Adventure;
                    sm.Switch(sm.levelLoad);
                    break;

                case Settings.State.Tutorial:
                    State = LevelState.Tutorial;
                    sm.Switch(sm.levelLoad);
                    break;
            }
		}

		/// <summary>
		/// Edit levels are created on the server and built in CallbackLevelCreate when the reply
		/// arrives. God levels are built locally at once. Both paths end by switching to their mode
		/// state.
		/// </summary>
		private void LevelCreateInitialize()
		{
			if (State == LevelState.Edit)
			{
				Renvevo.Api.ApiConnection.LevelCreate(Settings.gridElemSelected, Settings.universe, CallbackLevelCreate);
			}
			else if (State == LevelState.God)
				CreateMissionLevel();
		}

		private void LevelCreateExit() { }

		/// <summary>
		/// Runs at the end of the frame after loading. Each instance with a negative f gets
		/// localScale.x set to -1: f = -180 gives Sign(-180) = -1. The y and z scale keep their
		/// values.
		/// </summary>
		private IEnumerator WaitBeforeSetScale()
		{
			yield return new WaitForEndOfFrame();
			for (int j = 0; j < Settings.levelData.objectInstance.Length; j++)
			{
				for (int i = 0; i < Settings.levelData.objectInstance[j].Count; i++)
				{
					if (Settings.levelData.objectInstance[j][i].f < 0)
					{
						Settings.levelData.objectInstance[j][i].obj.transform.localScale = new Vector3(Mathf.Sign(Settings.levelData.objectInstance[j][i].f), Settings.levelData.objectInstance[j][i].obj.transform.localScale.y, Settings.levelData.objectInstance[j][i].obj.transform.localScale.z);
					}
				}
			}
		}
		
		/// <summary>
		/// Rebuilds pipes, ground and every stored object layer from Settings.levelData without
		/// adding them to the data again, since they already live there. It then schedules the flip
		/// fix-up and enters the mode matching State. PlayTest has no case here, so loading in that
		/// state stays in LevelLoad.
		/// </summary>
		private void LevelLoadInitialize()
		{
			LevelPipe.LoadAll(Settings.levelData.levelPipeData);
			LevelGround.LoadAll(Settings.levelData.levelGroundObjectData, Settings.levelData.ferr2DGroundData);
			ReInitializeAll();
			for (int i = 0; i < Settings.levelData.objectInstance.Length; i++)
			{
				LoadObjectFromList(Settings.levelData.objectInstance[i], false, false);
			}
			StartCoroutine(WaitBeforeSetScale());
			switch (State)
			{
				case LevelState.Edit:
					sm.Switch(sm.edit);
					break;

				case LevelState.Play:
					sm.Switch(sm.play);
					break;

				case LevelState.God:
					sm.Switch(sm.god);
					break;
                case LevelState.Adventure:
                    sm.Switch(sm.adventure);
                    break;
                case LevelState.Tutorial:
                    sm.Switch(sm.tutorial);
                    break;
            }
        }

		private void LevelLoadExit() { }

		/// <summary>
		/// Enters edit mode. While the editing tutorial is active at step 0, the method returns
		/// right after checkTutoEditStep, leaving State, roots and grid untouched.
		/// </summary>
		private void EditInitialize()
		{
            if (TutoEditManager.instance != null)
            {
                TutoEditManager.instance.checkTutoEditStep();

                if (TutoEditManager.instance.editTutoStep == 0 && TutoEditManager.instance.tutoEditActivated)
                {
                    return;
                }
            }

			State = LevelState.Edit;
			rootEdit.SetActive(true);
			rootPlay.SetActive(false);

			ReInitializeAll();

			// Stops every block program and resets unstable platforms so the editor shows objects
			// at rest. Instances without a GameObject are skipped.
			List<LevelObjectInstance> objectInstance = LevelData.GetObjectsInLevel();
			for (int i = 0; i < objectInstance.Count; i++)
			{
				if (objectInstance[i].obj == null)
					continue;

				BlockManager bM = objectInstance[i].obj.GetComponent<BlockManager>();

				if (bM != null)
				{
					bM.StopExecute(false);
				}

				if (objectInstance[i].obj) {
                    PlatformUnstableBehavior platformUnstableBehavior = objectInstance[i].obj.GetComponent<PlatformUnstableBehavior>();

                    if (platformUnstableBehavior != null)
                    {
                        platformUnstableBehavior.ResetBehavior();
                    }
                }
			}

			// Removes damage areas spawned during play, unless they are flagged alwaysActive.
			CleanTempDamageArea();

			GridManager.Instance.Display(true);

			if (OnEnterEditMode != null)
            {
                OnEnterEditMode();
            }

			// Called after State is set to Edit, so the camera's listener is the one enabled.
			SwitchAudioListener();

            cameraMode.SetModeEdit();

            // In Adventure, the mission tutorial starts only on island 0, at tutorial step 0 with
            // no step being displayed, and on maps 3, 4 or 5.
            if (Settings.state == Settings.State.Adventure)
            {
                if (!Singleton<TutoAdventureManager>.Instance.displayingStep && Settings.levelData.adventure.islandIndex == 0 &&
                    Singleton<TutoAdventureManager>.Instance.currentStep == 0)
                {
                    if (Settings.levelData.mapIndex == 3 || Settings.levelData.mapIndex == 4 || Settings.levelData.mapIndex == 5)
                    {
                        Singleton<TutoAdventureManager>.Instance.StartTutoMission();
                    }
                }

                MainManager.instance.SetCameraAdventure();
            }

            // Edit music plays except in Tutorial and during the Adventure tutorial's steps 0 to
            // 4. Step -1, or step 5 and above, counts as finished.
            if (Settings.state != Settings.State.Tutorial)
            {
                if (Settings.state != Settings.State.Adventure ||
                    (Settings.state == Settings.State.Adventure && (Main.UserData.profile.adventureTutorialStep == -1 || Main.UserData.profile.adventureTutorialStep >= 5)))
                {
                    Singleton<MusicManager>.Instance.ChangeMusic(MusicManager.eMusic.EDIT);
                }
            }

			Singleton<MoreMountains.CorgiEngine.GameManager>.Instance.CanMove = true;

            Cursor.visible = true;
            Cursor.lockState = CursorLockMode.None;
        }

		/// <summary>
		/// Leaves edit mode. SwitchAudioListener runs while State is still Edit, so the camera
		/// listener stays on until the next mode switches it. The Adventure tutorial state is reset
		/// on the way out.
		/// </summary>
		private void EditExit()
		{
			SwitchAudioListener();

			GridManager.Instance.Display(false);

			if (Settings.state == Settings.State.Adventure)
			{
				Singleton<TutoAdventureManager>.Instance.Reinit();
			}

			rootEdit.SetActive(false);
			State = LevelState.None;
		}

		/// <summary>
		/// Enters Play. It snapshots ground and pipe data into levelData for later reloads, stops
		/// any gravity shift, activates objects and their block chains, and raises OnEnterPlayMode.
		/// It then hides the edit button, sets up the player and camera, and starts the level
		/// timer.
		/// </summary>
		private void PlayInitialize()
		{
            State = LevelState.Play;
			rootPlay.SetActive(true);
			rootEdit.SetActive(false);

			LevelPipe.PlayStateAll();
			LevelGround.PlayStateAll();
			// Saved after PlayStateAll. PlayTestExit, AdventureExit and ResetLevel read this data
			// back through LevelGround.LoadAll and LevelPipe.LoadAll.
			Settings.levelData.levelGroundObjectData = LevelGround.Object.SaveAllData();
			Settings.levelData.levelPipeData = LevelPipe.SaveAllData();

            Singleton<PhysicEvents>.Instance.StopGlobalGravityShift();

			SwitchAudioListener();

			ActivateObjectsAndExecuteBlocks();

            if (OnEnterPlayMode != null)
            {
                OnEnterPlayMode();
            }

			Singleton<MoreMountains.CorgiEngine.GUIManager>.Instance.btnGoToEdit.gameObject.SetActive(false);

			Singleton<MoreMountains.CorgiEngine.PlayerManager>.Instance.InitPlayer();

            cameraMode.SetModeGame();

            // Start time; LevelFinished turns it into a duration.
            levelTime = Time.time;

			Singleton<MusicManager>.Instance.ChangeMusic(MusicManager.eMusic.PLAY);

            // The condition assigns Cursor.visible. The cursor shows and is free only when State
            // is Adventure; in any other state it is hidden and Locked.
            Cursor.lockState = (Cursor.visible = State == LevelState.Adventure) ? CursorLockMode.None : CursorLockMode.Locked;
        }

		/// <summary>
		/// Only hides the play root and frees the cursor. Unlike PlayTestExit, nothing is reloaded
		/// here.
		/// </summary>
		private void PlayExit()
		{
			rootPlay.SetActive(false);
			State = LevelState.None;

			Cursor.visible = true;
			Cursor.lockState = CursorLockMode.None;
        }

		/// <summary>
		/// Enters play test from the editor, with the same snapshot and activation as Play plus
		/// editor UI preparation.
		/// </summary>
		private void PlayTestInitialize()
		{
            Debug.Log("Init play test");

            State = LevelState.PlayTest;
			rootPlay.SetActive(true);

			LevelPipe.PlayStateAll();
			LevelGround.PlayStateAll();
            Settings.levelData.levelGroundObjectData = LevelGround.Object.SaveAllData();
			Settings.levelData.levelPipeData = LevelPipe.SaveAllData();

            GuiEditManager.Instance.ResetScale();
            GuiEditManager.Instance.PanelThumbnail.SetActive(false);
            GuiEditManager.Instance.prepareUIGoToGame();

            // Outside Adventure and the editing tutorial, shows the finish-to-publish message and
            // resets the checkpoint.
            if (Settings.state != Settings.State.Adventure && !TutoEditManager.instance.tutoEditActivated)
            {
                GuiGameManager.instance.FinishLevelToPublishMessage();
                Singleton<MoreMountains.CorgiEngine.PlayerManager>.Instance.ResetCheckpoint(); 
            }

            Singleton<PhysicEvents>.Instance.StopGlobalGravityShift();

            ActivateObjectsAndExecuteBlocks();
			
			if (OnEnterPlayTestMode != null)
			{
				OnEnterPlayTestMode();
			}

			Singleton<MoreMountains.CorgiEngine.PlayerManager>.Instance.InitPlayer();
            cameraMode.SetModeGame();

            if (Settings.state != Settings.State.Tutorial)
            {
                Singleton<MusicManager>.Instance.ChangeMusic(MusicManager.eMusic.PLAY);
            }
        }

		/// <summary>
		/// Returns from play test to editing. It destroys temporary objects, shows again the child
		/// hidden by ActivateObjectsAndExecuteBlocks, and rebuilds pipes and ground from the
		/// snapshot taken on entry. It then reloads and disables every stored object, stops block
		/// programs and destroys the player.
		/// </summary>
		private void PlayTestExit()
		{
            // Destroy takes effect only after the current frame's update, so childCount and the
            // indices stay stable while this loop runs.
            for (int i = 0; i < RootTemp.childCount; i++)
			{
				Destroy(RootTemp.GetChild(i).gameObject);
			}

			// Every state except Adventure shows the child again; in Adventure only levels of type
			// Default do.
			if (Settings.state != Settings.State.Adventure ||
		        Settings.state == Settings.State.Adventure && Settings.levelData.adventure.type == LevelData.Adventure.AdventureType.Default)
            {
                LevelObjectCur[0].Instances[0].obj.transform.GetChild(0).gameObject.SetActive(true);
            }


			// Pipes and ground come back from the data saved when play test began, which undoes
			// changes made during play. This LoadAll overload takes no Ferr2D ground data.
			LevelPipe.LoadAll(Settings.levelData.levelPipeData);
			LevelGround.LoadAll(Settings.levelData.levelGroundObjectData);
			ReInitializeAll();
			LevelPipe.GoToEditAll();
			LevelGround.GoToEditAll();
			LevelObjectRefactor.GoToEditAll();
			for (int i = 0; i < Settings.levelData.objectInstance.Length; i++)
			{
				LoadObjectFromList(Settings.levelData.objectInstance[i], false, false);
			}
			// Entities return to their disabled editing form only after all layers are reloaded.
			for (int i = 0; i < Settings.levelData.objectInstance.Length; i++)
			{
				for (int l = 0; l < Settings.levelData.objectInstance[i].Count; l++)
				{
					Settings.levelData.objectInstance[i][l].DisableLevelEntity(true);
				}
			}

			List<LevelObjectInstance> objectInstance = LevelData.GetObjectsInLevel();
			for (int i = 0; i < objectInstance.Count; i++)
			{
				if (objectInstance[i].obj == null)
					continue;

				if (objectInstance[i].obj.GetComponent<BlockManager>() != null)
				{
					objectInstance[i].obj.GetComponent<BlockManager>().StopExecute(false);
				}
			}

            
            // The player object is destroyed on the way back to editing; play entries call
            // InitPlayer again.
            Destroy(MoreMountains.CorgiEngine.GameManager.Player.gameObject);

			rootPlay.SetActive(false);
			State = LevelState.None;
        }

		/// <summary>
		/// Level-designer editing: edit root and grid, with block programs stopped, and without the
		/// inventory, tutorial or music handling of Edit.
		/// </summary>
		private void GodInitialize()
		{
			State = LevelState.God;
			rootEdit.SetActive(true);
			rootPlay.SetActive(false);

			ReInitializeAll();

			List<LevelObjectInstance> objectInstance = LevelData.GetObjectsInLevel();
			for (int i = 0; i < objectInstance.Count; i++)
			{
				if (objectInstance[i].obj.GetComponent<BlockManager>() != null)
				{
					objectInstance[i].obj.GetComponent<BlockManager>().StopExecute(false);
				}
			}

			GridManager.Instance.Display(true);
            cameraMode.SetModeEdit();
		}

		private void GodExit()
		{
			GridManager.Instance.Display(false);
			rootEdit.SetActive(false);
			State = LevelState.None;
		}

		/// <summary>
		/// Enters an Adventure mission in play. It snapshots data like Play, flags the level-design
		/// categories the mission allows, activates objects and raises OnEnterPlayTestMode. It then
		/// sets the edit button and music by adventure progress and sets up the player and camera.
		/// </summary>
		private void AdventureInitialize()
		{
            State = LevelState.Adventure;

            Debug.Log("Init adventure mode");
            rootPlay.SetActive(true);
            rootEdit.SetActive(false);

            LevelPipe.PlayStateAll();
            LevelGround.PlayStateAll();
            Settings.levelData.levelGroundObjectData = LevelGround.Object.SaveAllData();
            Settings.levelData.levelPipeData = LevelPipe.SaveAllData();

            GuiEditManager.Instance.prepareUIGoToGame();

            SwitchAudioListener();

            Singleton<PhysicEvents>.Instance.StopGlobalGravityShift();

            // Enable management inputs/sounds if controller is needed
            foreach (KeyValuePair<int, int> item in Settings.levelData.adventure.authorizedObjects)
            {
                if (Settings.levelData.adventure.authorizedObjects.ContainsKey(item.Key))
                {
                    if (Settings.levelData.adventure.authorizedObjects[item.Key] > 0)
                    {
                        // Each allowed object (stock above zero) found in the catalogue sets one
                        // flag by brick type. IA sets LD_IA; BONUS, OBJECT and TELEPORTER set
                        // LD_BONUS; TILE and PIPE set LD_TILE; DECO sets LD_DECO. Flags are only
                        // ever set to true here.
                        LevelObject levelObject = LevelObjectCur.Find((LevelObject x) => (x.idBrickParent == item.Key));

                        if (levelObject != null)
                        {
                            switch (levelObject.type)
                            {
                                case BrickType.IA:
                                    Settings.levelData.LD_IA = true;
                                    break;

                                case BrickType.BONUS:
                                case BrickType.OBJECT:
                                case BrickType.TELEPORTER:
                                    Settings.levelData.LD_BONUS = true;
                                    break;

                                case BrickType.TILE:
                                case BrickType.PIPE:
                                    Settings.levelData.LD_TILE = true;
                                    break;

                                case BrickType.DECO:
                                    Settings.levelData.LD_DECO = true;
                                    break;
                            }
                        }
                    }
                }
            }

            ActivateObjectsAndExecuteBlocks();

            OnEnterPlayTestMode?.Invoke();

            // True only in Adventure, on island 0, with a map index below 4. In that case the edit
            // button is hidden.
            bool enableMenuInAdventureMode = Settings.state == Settings.State.Adventure && 
                Settings.levelData.mapIndex < 4 && Settings.levelData.adventure.islandIndex == 0;

            if (enableMenuInAdventureMode)
            {
                Singleton<MoreMountains.CorgiEngine.GUIManager>.Instance.btnGoToEdit.gameObject.SetActive(false);
            }
            else
            {
                // replace btn left by quit btn in level
                Singleton<MoreMountains.CorgiEngine.GUIManager>.Instance.btnGoToEdit.gameObject.SetActive(true);

                if (Settings.state == Settings.State.Adventure && Settings.levelData.adventure.islandIndex == 0)
                {
					Singleton<MoreMountains.CorgiEngine.GUIManager>.Instance.btnGoToEdit.GetComponent<BumpAnim>().Play(true);
                }
            }

                Singleton<MoreMountains.CorgiEngine.PlayerManager>.Instance.InitPlayer();
            cameraMode.SetModeGame();

            // Tutorial music plays in Tutorial state, or while the Adventure tutorial is
            // unfinished (step 0 to 4) on the early maps where the button is hidden.
            if (Settings.state == Settings.State.Tutorial ||
                (enableMenuInAdventureMode && Main.UserData.profile.adventureTutorialStep != -1 && Main.UserData.profile.adventureTutorialStep < 5))
            {
                Singleton<MusicManager>.Instance.ChangeMusic(MusicManager.eMusic.TUTO);
            }
            else
            {
                Singleton<MusicManager>.Instance.ChangeMusic(MusicManager.eMusic.PLAY);
            }
        }

		/// <summary>
		/// Same rebuild as PlayTestExit, but it leaves rootEdit active so the editor shows straight
		/// away.
		/// </summary>
		private void AdventureExit()
		{
            for (int i = 0; i < RootTemp.childCount; i++)
            {
                Destroy(RootTemp.GetChild(i).gameObject);
            }

            if (Settings.state != Settings.State.Adventure ||
                Settings.state == Settings.State.Adventure && Settings.levelData.adventure.type == LevelData.Adventure.AdventureType.Default)
            {
                LevelObjectCur[0].Instances[0].obj.transform.GetChild(0).gameObject.SetActive(true);
            }

            LevelPipe.LoadAll(Settings.levelData.levelPipeData);
            LevelGround.LoadAll(Settings.levelData.levelGroundObjectData);
            ReInitializeAll();
            LevelPipe.GoToEditAll();
            LevelGround.GoToEditAll();
            LevelObjectRefactor.GoToEditAll();
            for (int i = 0; i < Settings.levelData.objectInstance.Length; i++)
            {
                LoadObjectFromList(Settings.levelData.objectInstance[i], false, false);
            }
            for (int i = 0; i < Settings.levelData.objectInstance.Length; i++)
            {
                for (int l = 0; l < Settings.levelData.objectInstance[i].Count; l++)
                {
                    Settings.levelData.objectInstance[i][l].DisableLevelEntity(true);
                }
            }

            List<LevelObjectInstance> objectInstance = LevelData.GetObjectsInLevel();
            for (int i = 0; i < objectInstance.Count; i++)
            {
                if (objectInstance[i].obj == null)
                    continue;

                if (objectInstance[i].obj.GetComponent<BlockManager>() != null)
                {
                    objectInstance[i].obj.GetComponent<BlockManager>().StopExecute(false);
                }
            }

            Destroy(MoreMountains.CorgiEngine.GameManager.Player.gameObject);

            rootPlay.SetActive(false);
            rootEdit.SetActive(true);
            State = LevelState.None;
        }

		/// <summary>
		/// Enters the creation tutorial: editor root and grid, block programs stopped, then the
		/// tutorial manager starts from the thumbnail panel, with tutorial music and a free cursor.
		/// </summary>
		private void TutorialInitialize()
		{
            State = LevelState.Tutorial;
            rootEdit.SetActive(true);
            rootPlay.SetActive(false);

            ReInitializeAll();

            List<LevelObjectInstance> objectInstance = LevelData.GetObjectsInLevel();

            for (int i = 0; i < objectInstance.Count; i++)
            {
                if (objectInstance[i].obj.GetComponent<BlockManager>() != null)
                {
                    objectInstance[i].obj.GetComponent<BlockManager>().StopExecute(false);
                }
            }

            GridManager.Instance.Display(true);
            TutoCreateManager.instance.Init();
            TutoCreateManager.instance.LaunchTutoEdit(GuiEditManager.Instance.PanelThumbnail.transform);
            // change music
            Singleton<MusicManager>.Instance.ChangeMusic(MusicManager.eMusic.TUTO);

            Cursor.visible = true;
            Cursor.lockState = CursorLockMode.None;
        }
		
		private void TutorialExit()
		{
			GridManager.Instance.Display(false);
			rootEdit.SetActive(false);
			State = LevelState.None;
        }

		#endregion


		#region COMMON

		/// <summary>
		/// Static form of the block-stopping loop, for callers outside the state changes. Instances
		/// without a GameObject are skipped.
		/// </summary>
		public static void StopAllExecutions()
		{
			List<LevelObjectInstance> objectInstance = LevelData.GetObjectsInLevel();

			for (int i = 0; i < objectInstance.Count; i++)
			{
				if (objectInstance[i].obj == null)
					continue;

				BlockManager bM = objectInstance[i].obj.GetComponent<BlockManager>();

				if (bM != null)
				{
					bM.StopExecute(false);
				}
			}
		}

		private void CleanTempDamageArea()
		{
			TemporaryDamageArea[] damageAreas = FindObjectsOfType<TemporaryDamageArea>();

			for (int i = 0, count = damageAreas.Length; i < count; ++i)
            {
                if (!damageAreas[i].alwaysActive)
                {
                    Destroy(damageAreas[i].gameObject); 
                }
            }
		}

        /// <summary>
        /// Polls every 0.1 s until a player exists, then retries the switch. The flag is set while
        /// polling, so repeated calls start only one poller.
        /// </summary>
        IEnumerator Wait()
        {
            alreadyAskSwitchAudioListener = true;

            while (MoreMountains.CorgiEngine.GameManager.Player == null)
                yield return new WaitForSeconds(0.1f);

            alreadyAskSwitchAudioListener = false;
            SwitchAudioListener();
        }
        
        private bool alreadyAskSwitchAudioListener;
        /// <summary>
        /// Leaves one of the two AudioListeners enabled: the player's in Adventure, Play and
        /// PlayTest, the camera's otherwise. The player gets a listener added if it has none, in
        /// both branches. With no player yet, the switch is retried through Wait.
        /// </summary>
        void SwitchAudioListener()
        {
            if (MoreMountains.CorgiEngine.GameManager.Player == null)
            {
                if (!alreadyAskSwitchAudioListener)
                    StartCoroutine(Wait());
                return;
            }
            
            AudioListener cameraMode_audio = cameraMode.gameObject.GetComponent<AudioListener>();
            AudioListener player_audio = MoreMountains.CorgiEngine.GameManager.Player.GetComponent<AudioListener>();

            if (State == LevelState.Adventure || State == LevelState.Play || State == LevelState.PlayTest)
            {
                cameraMode_audio.enabled = false;

                if (player_audio == null) 
                    player_audio = MoreMountains.CorgiEngine.GameManager.Player.gameObject.AddComponent<AudioListener>();

                player_audio.enabled = true;
            }
            else
            {
                cameraMode_audio.enabled = true;

                if (player_audio == null)
                    player_audio = MoreMountains.CorgiEngine.GameManager.Player.gameObject.AddComponent<AudioListener>();

                player_audio.enabled = false;
            }
        }
        
        
		/// <summary>
		/// Resets pipes and ground, and the profile score too, so every load, edit or god entry,
		/// play-test exit and reset starts from a zero score.
		/// </summary>
		public static void ReInitializeAll()
		{
			LevelPipe.ReInitializeAll();
			LevelGround.ReInitializeAll();
			
            ProfilManagement.instance.ResetScore();
		}

		/// <summary>
		/// Places one ground cell on the active ghost layer at a world position. Nothing happens
		/// off the grid or where ground already exists.
		/// </summary>
		public static void Create(Vector2 val_pos, bool val_memorize, bool fromFill = false)
		{
			GridTile gTCur = GridManager.Instance.GridTileFromWorldPos(val_pos);
			if (gTCur == null || gTCur.GroundObject[LevelGround.GhostActive] != null) return;

			List<Interfaces.ILevelEntity> objAtPos = Renvevo.Utilities.Tools.GetComponentsAt<Interfaces.ILevelEntity>(gTCur.WorldPos);
			for (int i = 0; i < objAtPos.Count; i++)
			{
				Type curType = objAtPos[i].GetType();
				// On the main layer (GhostActive 0), a fill deletes objects in the cell. A manual
				// placement is refused on a non-DECO LevelEntity but goes over decorations and
				// LevelObjectRefactor objects.
				if (LevelGround.GhostActive == 0)
					if (curType == typeof(LevelEntity) || curType == typeof(LevelObjectRefactor))
					{
						if (fromFill)
							objAtPos[i].Delete(fromFill);
						else if (curType == typeof(LevelEntity))
						{
							LevelEntity l = (LevelEntity)objAtPos[i];
							if (l.LevelObjectInstance.levelObject.type != BrickType.DECO)
								return;
						}
					}
			}

			// Plays the placement sound once, until LevelEditor.playingGroundSFX is cleared, so a
			// drag or a fill does not play it for every cell.
			if (LevelEditor.playingGroundSFX == false)
			{
                Singleton<MoreMountains.CorgiEngine.SoundManager>.Instance.PlaySound(Singleton<MusicManager>.Instance.sfxGroundPlaced, Common.CursorPos);
                LevelEditor.playingGroundSFX = true;
			}
			LevelGround.CreateObject(gTCur);
			// Undo memory records only ground that is not on ghost layer 1.
			if (val_memorize && LevelGround.GhostActive != 1)
				LevelEditor.Memory.Memorize(gTCur.GroundObject[LevelGround.GhostActive], LevelEditor.Memory.MemoryType.set);
		}

		/// <summary>
		/// Places a catalogue object on its grid tile, optionally snapped, recorded in level data
		/// and undo memory, and charged to inventory or Adventure stock. TILE objects are skipped
		/// entirely by the check below.
		/// </summary>
		public static void Create(LevelObject val_object, Vector2 val_pos, float val_flip, float val_rotation, bool val_snap, bool val_memorize, bool val_addToData, bool val_select, bool val_flood = false)
		{
			GridTile gTCur = GridManager.Instance.GridTileFromWorldPos(val_pos);
			if (gTCur == null)
				return;

            // In Adventure, an object that is out of stock cannot be placed.
            if (Settings.state == Settings.State.Adventure && Settings.levelData.adventure.authorizedObjects[val_object.idBrickParent] <= 0 && 
                val_object.type != BrickType.TILE)
            {
                return;
            }

			if (val_object.type != BrickType.TILE)
			{
                // Objects with parent id 5032 are forced to one tile wide before snapping.
                if (val_object.idBrickParent == 5032)
                {
                    val_object.tileSizeX = 1;
                }

                int layer = val_object.GetDefaultInstanceLayer();

                if (val_object.type == BrickType.DECO)
                {
                    layer = LevelEditor.DecoLayerDefault;
                }

                // An occupant in the same layer blocks placement when it is the same catalogue
                // object or was placed by the level designer. Any other real occupant is deleted
                // and replaced. Ghost or empty entries are simply overwritten.
                if (gTCur.levelEntities[layer] != null)
                {
                    if (gTCur.levelEntities[layer].isGhost == false && gTCur.levelEntities[layer].obj != null)
                    {
                        if (gTCur.levelEntities[layer].levelObject == val_object || gTCur.levelEntities[layer].wasPlacedByLD)
                            return;
                        else
                            Delete(gTCur.levelEntities[layer]);
                    }
                }

                // Stock is charged only for memorised placements. Calls that skip memory, such as
                // building the default level, leave it alone.
                if (val_memorize && Settings.state == Settings.State.Adventure && Settings.levelData.adventure.authorizedObjects[val_object.idBrickParent] > 0)
                {
                    Settings.levelData.adventure.authorizedObjects[val_object.idBrickParent]--;
                }
                
                if (val_snap) {
                    // Odd-sized objects are centred on the tile. With TileSize 1 and a tile at x
                    // 10, y 3, a 1×2 object gets (10.5, 3).
                    float snapOffsetX = (val_object.tileSizeX % 2 == 0) ? 0 : GridManager.Instance.TileSize * 0.5f;
                    float snapOffsetY = (val_object.tileSizeY % 2 == 0) ? 0 : GridManager.Instance.TileSize * 0.5f;
                    Vector2 pos = new Vector2(gTCur.x + snapOffsetX, gTCur.y + snapOffsetY);

                    gTCur.levelEntities[layer] = new LevelObjectInstance(val_object, pos, val_flip, val_rotation, RootElement.gameObject);
                    animPosObject(gTCur.levelEntities[layer]);
                }
                else {
                    gTCur.levelEntities[layer] = new LevelObjectInstance(val_object, val_pos, val_flip, val_rotation, RootElement.gameObject);
                }

                // The dust effect is sized to the new object's selection collider.
                GuiEditManager.CreateDustVFX(gTCur.levelEntities[layer].selectionCollider.GetComponent<BoxCollider2D>().size, gTCur.levelEntities[layer].obj.transform, gTCur.levelEntities[layer].obj.transform);
                // Sound
                SFXObject tmpSO = gTCur.levelEntities[layer].obj.GetComponent<SFXObject>();
                if (tmpSO != null)
                {
                    Singleton<MoreMountains.CorgiEngine.SoundManager>.Instance.PlaySound(tmpSO.sfxPlaced, val_pos);
                }

                BlockManager blockManager = gTCur.levelEntities[layer].obj.GetComponent<BlockManager>();
                // Block programs keep running after placement only in Play state; elsewhere they
                // are stopped at once.
                if (blockManager != null && Settings.state != Settings.State.Play)
                {
                    blockManager.StopExecute(false);
                }

                if (gTCur.levelEntities[layer].levelObject.type == BrickType.TILE)
                    gTCur.levelEntities[layer].obj.GetComponent<SpriteRenderer>().enabled = false;

				if (Settings.state == Settings.State.God)
					gTCur.levelEntities[layer].wasPlacedByLD = true;

				// The start (1001) and the flag (1002) are kept at fixed indices 0 and 1 of their
				// layer list, as Load keeps them; other code relies on those slots.
				if (val_addToData)
				{
                    // Insert(1) needs the list to hold the start already, so callers place the
                    // start first, as CallbackLevelCreate does.
                    if (gTCur.levelEntities[layer].levelObject.idBrickParent == 1001)
                    {
                        Settings.levelData.objectInstance[layer].Insert(0, gTCur.levelEntities[layer]);
                    }
                    else if (gTCur.levelEntities[layer].levelObject.idBrickParent == 1002)
                    {
                        Settings.levelData.objectInstance[layer].Insert(1, gTCur.levelEntities[layer]);
                    }
                    else
                    {
                        // Parent id 38 is flagged isUncontrollableCharacter before the instance is
                        // stored.
                        if (gTCur.levelEntities[layer].levelObject.idBrickParent == 38)
						{
							gTCur.levelEntities[layer].isUncontrollableCharacter = true;
						}

                        Settings.levelData.objectInstance[layer].Add(gTCur.levelEntities[layer]);
                    }

                    // Sorted layer order, catalogue count and instance list grow together. Outside
                    // Adventure the server is then asked to create the element, while Adventure
                    // refreshes the stock label instead.
                    Settings.levelData.layerSorterManager.InsertSorted(gTCur.levelEntities[layer]);

                    gTCur.levelEntities[layer].levelObject.objectInstanceCount++;
                    gTCur.levelEntities[layer].levelObject.Instances.Add(gTCur.levelEntities[layer]);

                    if (Settings.state != Settings.State.Adventure)
                    {
                        Renvevo.Api.ApiConnection.ElementCreate(gTCur.levelEntities[layer], gTCur.levelEntities[layer].CallbackCreate);
                    }
                    else
                    {
                        LevelEditor.ThumbnailText[gTCur.levelEntities[layer].BrickParent_idBrickParent].text = "x" + Settings.levelData.adventure.authorizedObjects[gTCur.levelEntities[layer].BrickParent_idBrickParent];
                    }
				}

				// Next opens a new undo step before the placement is stored in it.
				if (val_memorize)
				{
					LevelEditor.Memory.Next();
					LevelEditor.Memory.Memorize(gTCur.levelEntities[layer], gTCur.levelEntities[layer].l, LevelEditor.Memory.MemoryType.set);
				}

                // Inventory is charged only outside Adventure, for ids the user holds, and never
                // for god users or workshopState 1. The thumbnail label then shows the new count.
                if (Settings.state != Settings.State.Adventure && Main.UserData.inventory.ContainsKey(val_object.idBrickParent) && !Main.UserData.god && Main.UserData.workshopState != 1)
                {
                    Main.UserData.inventory[val_object.idBrickParent]--;

                    LevelEditor.ThumbnailText[LevelObjectCur.Find(x => val_object.idBrickParent == x.idBrickParent).idBrickParent].text = "x" + Main.UserData.inventory[val_object.idBrickParent];
                    GuiEditManager.Instance.RefreshCustomThumbnail(val_object.idBrickParent);
                }

                // The selection collider gets a LevelEntity pointing back at the instance. This is
                // how Create(Vector2) finds objects at a position.
                LevelEntity levelEntity = gTCur.levelEntities[layer].selectionCollider.AddComponent<LevelEntity>();
                levelEntity.LevelObjectInstance = gTCur.levelEntities[layer];

                CheckIfNoMoreObject(val_object, gTCur.levelEntities[layer]);

                // In the creation tutorial, placing an object at the ObjectEnd step leaves the
                // placing state and starts the play part.
                if (Settings.state == Settings.State.Tutorial && TutoCreateManager.instance.currentStep == TutoCreateManager.Step.ObjectEnd)
                {
                    LevelEditor.StopState();
                    TutoCreateManager.instance.LaunchTutoPlay();
                }
            }
		}

        /// <summary>
        /// When inventory or Adventure stock for the object reaches zero, this shows a toast,
        /// deletes the editor's current instance if it is a placing preview and leaves the placing
        /// state. The toast and delete use LevelEditor.LevelObjectInstance, not inst.
        /// </summary>
        private static void CheckIfNoMoreObject(LevelObject obj, LevelObjectInstance inst)
        {
            // Example: with inventory 1 for the id, Create lowers it to 0 before this check, so
            // the toast fires. In Adventure the stock is read through inst's parent id.
            if ((Main.UserData.inventory.ContainsKey(obj.idBrickParent) && !Main.UserData.god && Main.UserData.workshopState != 1 && Main.UserData.inventory[obj.idBrickParent] == 0) ||
                (Settings.state == Settings.State.Adventure && Settings.levelData.adventure.authorizedObjects[inst.BrickParent_idBrickParent] == 0))
            {
                Singleton<ToastManager>.Instance.ShowToast(LocalizationManager.GetTermTranslation("NoMoreObject") + " " + LocalizationManager.GetTermTranslation(LevelEditor.LevelObjectInstance.levelObject.readableName), 2f, false);
                if (LevelEditor.LevelObjectInstance.thumbnail) Delete(LevelEditor.LevelObjectInstance);
                LevelEditor.StopState();
            }
        }
    

        /// <summary>
        /// Runs GuiEditManager's placement animation on the object's child 0, hosted on
        /// MenuManager's coroutine runner, after HandleRunningCoroutine receives the instance.
        /// </summary>
        public static void animPosObject(LevelObjectInstance levelObjectInstance)
        {
            GuiEditManager.Instance.HandleRunningCoroutine(levelObjectInstance);
            MenuManager.Instance.StartCoroutine(GuiEditManager.Instance.corouPosObject(levelObjectInstance.obj.transform.GetChild(0).gameObject));
        }


        /// <summary>
        /// Puts a stored instance back on its grid tile, rebuilding its GameObject if needed, and
        /// relinks its LevelEntity. With val_new it is also charged like a fresh placement.
        /// Positions off the grid are ignored.
        /// </summary>
        public static void Load(LevelObjectInstance val_objectInstance, bool val_memorize, bool val_addToData, bool val_dictionary, bool val_new = false)
		{
			GridTile gTCur = GridManager.Instance.GridTileFromWorldPos(new Vector2(val_objectInstance.x, val_objectInstance.y));
			if (gTCur == null)
				return;

			// Ghost instances always go to layer 1; others use their own layer l.
			int layer = (val_objectInstance.isGhost) ? 1 : val_objectInstance.l;
			
            // In Adventure, designer-placed objects refresh their locked state on every load.
            if (Settings.state == Settings.State.Adventure && val_objectInstance.wasPlacedByLD)
            {
                val_objectInstance.UpdateLocked();   
            }
			
			// Three cases. An instance with no GameObject is rebuilt under RootElement and
			// registered in the sorter, the data and the counts. An inactive one is reactivated
			// and moved to its default position. An active one is moved back unless it is LOGIC.
			if (val_objectInstance.obj == null)
			{
                val_objectInstance.ReInitializeGameObject(RootElement);

				gTCur.levelEntities[layer] = val_objectInstance;

                Settings.levelData.layerSorterManager.InsertSorted(gTCur.levelEntities[layer]);

                if (val_addToData)
				{
					// The start (1001) and the flag (1002) keep the fixed slots 0 and 1.
					if (val_objectInstance.levelObject.idBrickParent == 1001)
						Settings.levelData.objectInstance[layer].Insert(0, gTCur.levelEntities[layer]);
					else if (val_objectInstance.levelObject.idBrickParent == 1002)
						Settings.levelData.objectInstance[layer].Insert(1, gTCur.levelEntities[layer]);
					else
					{
						Settings.levelData.objectInstance[layer].Add(gTCur.levelEntities[layer]);
					}
				}
				// A rebuilt instance without a catalogue object stops here, after tile and sorter
				// registration but before counts and Enable.
				if (gTCur.levelEntities[layer].levelObject == null)
					return;
				gTCur.levelEntities[layer].levelObject.objectInstanceCount++;
				gTCur.levelEntities[layer].levelObject.Instances.Add(gTCur.levelEntities[layer]);
			}
			else if (!val_objectInstance.obj.activeSelf)
			{
                val_objectInstance.obj.SetActive(true);
				val_objectInstance.MoveToDefault();

				gTCur.levelEntities[layer] = val_objectInstance;
			}
			else
			{
                if (val_objectInstance.levelObject.type != BrickType.LOGIC)
				val_objectInstance.MoveToDefault();
                
                gTCur.levelEntities[layer] = val_objectInstance;
            }

			gTCur.levelEntities[layer].Enable();
			
			if (gTCur.levelEntities[layer].levelObject != null)
			{
				if (Settings.state == Settings.State.God)
					gTCur.levelEntities[layer].wasPlacedByLD = true;
			}
			
			// Instances without a selection collider end here, so they get no LevelEntity, no
			// val_new handling and no block stop.
			if (gTCur.levelEntities[layer].selectionCollider == null)
				return;
			LevelEntity levelEntity = gTCur.levelEntities[layer].selectionCollider.GetComponent<LevelEntity>();
			if (levelEntity == null)
				levelEntity = gTCur.levelEntities[layer].selectionCollider.AddComponent<LevelEntity>();
			levelEntity.LevelObjectInstance = gTCur.levelEntities[layer];

			// The server create runs only for instances in state Undeleted. Whatever the branch,
			// the state becomes Created at the end.
			if (val_new)
            {
                if (Settings.state != Settings.State.Adventure)
                {
                    if (Main.UserData.inventory.ContainsKey(val_objectInstance.levelObject.idBrickParent) && !Main.UserData.god && Main.UserData.workshopState != 1)
                    {
                        Main.UserData.inventory[val_objectInstance.levelObject.idBrickParent]--;

                        LevelEditor.ThumbnailText[LevelObjectCur.Find(x => val_objectInstance.levelObject.idBrickParent == x.idBrickParent).idBrickParent].text = "x" + Main.UserData.inventory[val_objectInstance.levelObject.idBrickParent];
                        GuiEditManager.Instance.RefreshCustomThumbnail(val_objectInstance.levelObject.idBrickParent);
                    }

                    if (val_objectInstance.state == LevelEditor.LevelObjectState.Undeleted)
                    {
                        Renvevo.Api.ApiConnection.ElementCreate(val_objectInstance, val_objectInstance.CallbackCreate);
					}
                }
                else
                {
                    if (Settings.levelData.adventure.authorizedObjects.ContainsKey(val_objectInstance.levelObject.idBrickParent) && Settings.levelData.adventure.authorizedObjects[val_objectInstance.levelObject.idBrickParent] > 0)
                    {
                        Settings.levelData.adventure.authorizedObjects[val_objectInstance.levelObject.idBrickParent]--;
                        LevelEditor.ThumbnailText[val_objectInstance.BrickParent_idBrickParent].text = "x" + Settings.levelData.adventure.authorizedObjects[val_objectInstance.BrickParent_idBrickParent];
                    }
                }

                // Out-of-stock handling is skipped for tiles and for designer-placed objects.
                if (val_objectInstance.levelObject.type != BrickType.TILE && val_objectInstance.wasPlacedByLD == false)
                {
                    CheckIfNoMoreObject(val_objectInstance.levelObject, gTCur.levelEntities[layer]);
                }

                val_objectInstance.state = LevelEditor.LevelObjectState.Created;
            }

            // Non-LOGIC objects have their block programs stopped and are added to
            // ContentFonction's unit panel.
            if (val_objectInstance.levelObject.type != BrickType.LOGIC)
            {
                if (val_objectInstance.obj.GetComponent<BlockManager>() != null)
                {

                    val_objectInstance.obj.GetComponent<BlockManager>().StopExecute(false);
                }
                ContentFonction.instance.AddToUnitPanel(val_objectInstance);
            }

		}

		/// <summary>
		/// Deletes an instance, first returning one unit for consumable objects that are not
		/// thumbnails. In Edit the unit goes back to the inventory, except for god users and
		/// workshopState 1. In Adventure it goes back to the stock when both the stock entry and
		/// its label exist.
		/// </summary>
		public static void Delete(LevelObjectInstance val_objectInstance)
		{
            if (val_objectInstance.levelObject.isConsumable && !val_objectInstance.thumbnail)
			{
                if (Settings.state == Settings.State.Edit && !Main.UserData.god && Main.UserData.workshopState != 1)
                {
                    if (Main.UserData.inventory.ContainsKey(val_objectInstance.levelObject.idBrickParent))
                    {
                        Main.UserData.inventory[val_objectInstance.levelObject.idBrickParent]++;
                        LevelEditor.ThumbnailText[val_objectInstance.levelObject.idBrickParent].text = "x" + Main.UserData.inventory[val_objectInstance.levelObject.idBrickParent];

                        GuiEditManager.Instance.RefreshCustomThumbnail(val_objectInstance.levelObject.idBrickParent);
                    }
                }
                else if (Settings.state == Settings.State.Adventure &&
		            Settings.levelData.adventure.authorizedObjects.ContainsKey(val_objectInstance.levelObject.idBrickParent) &&
                    LevelEditor.ThumbnailText.ContainsKey(val_objectInstance.levelObject.idBrickParent) && 
                    Settings.levelData.adventure.authorizedObjects.ContainsKey(val_objectInstance.levelObject.idBrickParent))
                {
                    Settings.levelData.adventure.authorizedObjects[val_objectInstance.levelObject.idBrickParent]++;
                    LevelEditor.ThumbnailText[val_objectInstance.levelObject.idBrickParent].text = "x" + Settings.levelData.adventure.authorizedObjects[val_objectInstance.levelObject.idBrickParent];
                }
            }
            val_objectInstance.Delete();
		}

		/// <summary>
		/// Removes ground from a tile on the active ghost layer. It is recorded in undo memory
		/// before deletion, while the object is still intact.
		/// </summary>
		public static void Delete(GridTile val_gridTile, bool val_memorize)
		{
			if (val_gridTile == null)
				return;
			
			if (val_gridTile.GroundObject[LevelGround.GhostActive] != null)
			{
				if (val_memorize)
					LevelEditor.Memory.Memorize(val_gridTile.GroundObject[LevelGround.GhostActive], LevelEditor.Memory.MemoryType.remove);
				val_gridTile.GroundObject[LevelGround.GhostActive].Delete();
			}
		}

		/// <summary>
		/// Flips by 180 and records child 0's x scale after the flip as GuiEditManager's start
		/// scale.
		/// </summary>
		public static void Flip(LevelObjectInstance val_objectInstance, bool val_memorize)
		{
            val_objectInstance.Flip(180f);
            GuiEditManager.Instance.startScaleObj = val_objectInstance.obj.transform.GetChild(0).localScale.x;
		}

		public static void Rotate(LevelObjectInstance val_objectInstance, bool val_memorize)
		{
            val_objectInstance.Rotate(45f);
        }

		/// <summary>
		/// Passes the opposite angle, -45, to the same Rotate call.
		/// </summary>
		public static void RotateBackward(LevelObjectInstance val_objectInstance)
		{
            val_objectInstance.Rotate(-45f);
        }

		/// <summary>
		/// Fills enclosed empty areas with ground. First, every empty cell reachable from the top
		/// row through empty cells is marked excluded. Then each unmarked empty cell starts a flood
		/// of ground. An unmarked empty cell can only border ground or other unmarked cells, so
		/// each flood stays inside its pocket.
		/// </summary>
		public static void Fill(bool memorize)
		{
			List<bool> isCellExcluded = new List<bool>(new bool[GridManager.Grid.Length]);
			long rowLength = GridManager.GridWidth;
			// Cells are stored row by row with row 0 at the bottom, so a 50×20 grid has its top
			// row at indices 950 to 999.
			int topRowStart = (int)rowLength * ((int)GridManager.GridHeight - 1);

			for (int i = 0; i < (int)rowLength; ++i)
            {
				ExcludeCellAndItsNeighbors(topRowStart + i, isCellExcluded);
            }

			for (int i = 0; i < GridManager.Grid.Length; i++)
			{
				if (!isCellExcluded[i])
				{
					// Cells already holding ground stop at the first check inside
					// GroundFillCreate.
					GroundFillCreate(i, LevelObjectCur[(int)LevelObject.LevelObjectRef.Ground], memorize, true);
				}
			}
		}

		/// <summary>
		/// Each public mode switch sets the controller state first, then switches the machine.
		/// LoadEdit also allows pausing again.
		/// </summary>
		public static void LoadEdit()
		{
			Singleton<ControllerSystem>.Instance.ChangeState(ControllerSystem.State.Edit, false);
            PopupPause.canPause = true;
            sm.Switch(sm.edit, false);
		}

		public static void LoadPlay()
		{
			Singleton<ControllerSystem>.Instance.ChangeState(ControllerSystem.State.Play, false);
			sm.Switch(sm.play, false);
		}

		/// <summary>
		/// Hides the direction arrow before leaving the editor.
		/// </summary>
		public static void LoadPlayTest()
        {
            GuiEditManager.Instance.HideArrowDir();

			Singleton<ControllerSystem>.Instance.ChangeState(ControllerSystem.State.PlayTest, false);
            sm.Switch(sm.playTest, false);
        }
		
		/// <summary>
		/// Applies the freeze state to every stored instance on every layer.
		/// </summary>
		public static void Freeze(bool val_value)
		{
			for (int i = 0; i < Settings.levelData.objectInstance.Length; i++)
			{
				for (int l = 0; l < Settings.levelData.objectInstance[i].Count; l++)
				{
					Settings.levelData.objectInstance[i][l].SetObjectFreezeState(val_value);
				}
			}
		}

		/// <summary>
		/// Call once per play, after PlayInitialize. With a start at 12.0 s and a finish at 57.5 s,
		/// levelTime becomes 45.5; a second call would subtract from the duration.
		/// </summary>
		public static void LevelFinished()
		{
			levelTime = Time.time - levelTime;
		}

		/// <summary>
		/// Shows the end of a won level with a free cursor. Without a login token, it stores the
		/// level id, time and stars for a later login and shows the login prompt. With a token it
		/// acts by state: Play opens the grade panel and reports success, Adventure finishes the
		/// lesson, Tutorial closes the game, and any other state opens the publish panel.
		/// </summary>
		public static void Victory()
		{
			Cursor.visible = true;
            Cursor.lockState = CursorLockMode.None;

            if (string.IsNullOrEmpty(Main.UserData.token))
            {
                Main.idLevelDoneOnWebGL = Settings.levelData.iD;
                LessonsManager.instance.SetScoreParameters(out Main.timeFromWebGL, out Main.nbStarsFromWebGL);
                Singleton<MoreMountains.CorgiEngine.GUIManager>.Instance.askLoginWebGL.SetModeVisible();
            }
            else
            {
                switch (Settings.state)
                {
                    case Settings.State.Play:
                        Singleton<MoreMountains.CorgiEngine.GUIManager>.Instance.gradePanel.GetComponent<GradeManagement>().UpdatePopup(levelTime, 0, false);
                        Singleton<MoreMountains.CorgiEngine.GUIManager>.Instance.gradePanel.openPanel();

                        Main.PlaySucceed(Settings.levelData.iD, 0, levelTime);
                        break;

                    case Settings.State.Adventure:
                        LessonsManager.instance.finishLesson();
                        break;

                    case Settings.State.Tutorial:
                        GuiGameManager.instance.closeGame();
                        break;

                    default:
                        Debug.Log("Open Victory panel : " + GuiEditManager.Instance.levelEndPanel.name);
                        MovePanel movePanel = GuiEditManager.Instance.levelEndPanel;
                        if (TutoEditManager.instance.tutoEditActivated)
                        {
                            TutoEditManager.instance.publishGame();
                        }
                        movePanel.openPanel();

                        Singleton<ControllerSystem>.Instance.SetPublish(movePanel.gameObject);
                        break;
                }
            }
        }
		
		/// <summary>
		/// Restarts a level without leaving play. It clears temporary objects and projectiles,
		/// reloads pipes and ground from the play-entry snapshot, resets scores and returns them to
		/// play form. It then reloads and activates every object and restarts block chains.
		/// </summary>
		public static void ResetLevel()
		{
            for (int i = 0; i < RootTemp.childCount; i++)
            {
                Destroy(RootTemp.GetChild(i).gameObject);
            }

            for (int i = 0; i < ProjectileManager.instance.cookies.Count; i++)
            {
                Destroy(ProjectileManager.instance.cookies[i]);
            }
            LoadAll();
			ReInitializeAll();
			PlayStateAll();
			for (int i = 0; i < Settings.levelData.objectInstance.Length; i++)
			{
				LoadObjectFromList(Settings.levelData.objectInstance[i], false, false);
			}
			for (int i = 0; i < Settings.levelData.objectInstance.Length; i++)
			{
				for (int l = 0, count = Settings.levelData.objectInstance[i].Count; l < count; l++)
				{
					Settings.levelData.objectInstance[i][l].ActivateLevelEntity();
				}
			}

			List<LevelObjectInstance> objectInstance = LevelData.GetObjectsInLevel();
			for (int i = 0; i < objectInstance.Count; i++)
			{
				if (objectInstance[i].obj.GetComponent<BlockManager>() != null)
				{
					objectInstance[i].obj.GetComponent<BlockManager>().InitBlockChains();
				}
			}
		}
		#endregion


		#region LEVEL CREATE

		/// <summary>
		/// Server reply for a new Edit level. A null reply or an id of 0 throws. Otherwise it
		/// clears pending ground deltas, adopts the returned data, resets bounds and grid, builds
		/// the default layout, sends the ground delta and enters Edit.
		/// </summary>
		private static void CallbackLevelCreate (object val_dataFromServer, int errorCode = -1)
		{
            if (val_dataFromServer == null)
                throw new Exception("FAILURE");
            LevelData data = (LevelData)val_dataFromServer;
            if (data.iD == 0)
                throw new Exception("FAILURE");
            LevelGround.Object.InstancesToCreate.Clear();
            LevelGround.Object.InstancesToDelete.Clear();

            Settings.levelData = data;

			Bounds bnd = new Bounds(Vector3.zero, Vector3.one * 10);
			bnd.max = new Vector3(Settings.levelData.levelWidth, Settings.levelData.levelHeight, 0f);
			bnd.min = new Vector3(0, 0, 0);
			bnd.center = new Vector3(Settings.levelData.levelWidth / 2, Settings.levelData.levelHeight / 2, 0f);
			Bounds = bnd;

			GridManager.Instance.ReInitialize();

			// The start goes in first, so its Insert(0) comes before the flag's Insert(1).
			Create(LevelObjectCur[(int)LevelObject.LevelObjectRef.Player], new Vector2(6.5f, 4f), 0f, 0f, false, false, true, false);
			Create(LevelObjectCur[(int)LevelObject.LevelObjectRef.Flag], new Vector2(46f, 5f), 0f, 0f, true, false, true, false);
			// Two ground arches: columns 4 and 8 over rows 0–2 with row 2 joining them, and the
			// same at 44–48. With one cell per world unit, the pockets at x 5–7 and 45–47, rows
			// 0–1, are cut off from the top row, so Fill turns each arch into a solid 5×3 block.
			Create(new Vector2(4f, 0f), false);
			Create(new Vector2(4f, 1f), false);
			Create(new Vector2(4f, 2f), false);
			Create(new Vector2(5f, 2f), false);
			Create(new Vector2(6f, 2f), false);
			Create(new Vector2(7f, 2f), false);
			Create(new Vector2(8f, 2f), false);
			Create(new Vector2(8f, 0f), false);
			Create(new Vector2(8f, 1f), false);
			Create(new Vector2(44f, 0f), false);
			Create(new Vector2(44f, 1f), false);
			Create(new Vector2(44f, 2f), false);
			Create(new Vector2(45f, 2f), false);
			Create(new Vector2(46f, 2f), false);
			Create(new Vector2(47f, 2f), false);
			Create(new Vector2(48f, 2f), false);
			Create(new Vector2(48f, 0f), false);
			Create(new Vector2(48f, 1f), false);
			Fill(false);
			// Sends the ground changes accumulated since the pending lists were cleared.
			LevelGround.Object.UpdateDeltaToServer();

		sm.Switch(sm.edit);
		}
		/// <summary>
		/// God-mode counterpart of CallbackLevelCreate. It builds the same layout locally, with no
		/// server request, and ends in the god state.
		/// </summary>
		private static void CreateMissionLevel()
		{
			Bounds bnd = new Bounds(Vector3.zero, Vector3.one * 10);
			bnd.max = new Vector3(Settings.levelData.levelWidth, Settings.levelData.levelHeight, 0f);
			bnd.min = new Vector3(0, 0, 0);
			bnd.center = new Vector3(Settings.levelData.levelWidth / 2, Settings.levelData.levelHeight / 2, 0f);
			Bounds = bnd;

			GridManager.Instance.ReInitialize();

			Create(LevelObjectCur[(int)LevelObject.LevelObjectRef.Player], new Vector2(6.65f, 3.75f), 0f, 0f, false, false, true, false);
			Create(LevelObjectCur[(int)LevelObject.LevelObjectRef.Flag], new Vector2(46f, 5f), 0f, 0f, true, false, true, false);
			Create(new Vector2(4f, 0f), false);
			Create(new Vector2(4f, 1f), false);
			Create(new Vector2(4f, 2f), false);
			Create(new Vector2(5f, 2f), false);
			Create(new Vector2(6f, 2f), false);
			Create(new Vector2(7f, 2f), false);
			Create(new Vector2(8f, 2f), false);
			Create(new Vector2(8f, 0f), false);
			Create(new Vector2(8f, 1f), false);
			Create(new Vector2(44f, 0f), false);
			Create(new Vector2(44f, 1f), false);
			Create(new Vector2(44f, 2f), false);
			Create(new Vector2(45f, 2f), false);
			Create(new Vector2(46f, 2f), false);
			Create(new Vector2(47f, 2f), false);
			Create(new Vector2(48f, 2f), false);
			Create(new Vector2(48f, 0f), false);
			Create(new Vector2(48f, 1f), false);
			Fill(false);
			LevelGround.Object.UpdateDeltaToServer();
			
			sm.Switch(sm.god);
		}

		/// <summary>
		/// Brings every stored object into play form and resets variables before block chains
		/// start. It also hides child 0 of the first instance of catalogue entry 0, which the exit
		/// methods show again.
		/// </summary>
		private static void ActivateObjectsAndExecuteBlocks()
		{
			for (int i = 0; i < Settings.levelData.objectInstance.Length; i++)
			{
				for (int j = 0; j < Settings.levelData.objectInstance[i].Count; j++)
				{
					Settings.levelData.objectInstance[i][j].ActivateLevelEntity();
				}
			}

			VariableManager.Instance.ResetAllVariables();
			LevelObjectCur[0].Instances[0].obj.transform.GetChild(0).gameObject.SetActive(false);
			List<LevelObjectInstance> objectInstance = LevelData.GetObjectsInLevel();
			BlockManager bM = null;
			for (int i = 0; i < objectInstance.Count; i++)
			{
				if (objectInstance[i].obj != null && (bM = objectInstance[i].obj.GetComponent<BlockManager>()) != null)
				{
					bM.InitBlockChains();
				}
			}
		}

		/// <summary>
		/// Recursive four-way flood from one cell. It creates ground and spreads until it meets
		/// ground, a cell whose layer-0 entity has a GameObject, or the grid edge.
		/// </summary>
		private static void GroundFillCreate(int posGrid, LevelObject levelEntity, bool memorize, bool fromFill = false)
		{
			if (GridManager.Grid[posGrid].GroundObject[LevelGround.GhostActive] != null || (GridManager.Grid[posGrid].levelEntities[0] != null && GridManager.Grid[posGrid].levelEntities[0].obj != null))
			{
				return;
			}

			Create(GridManager.Instance.WorldPosFromGridTile(GridManager.Grid[posGrid]), memorize, fromFill);

			int rightCell = posGrid + 1;
			int leftCell = posGrid - 1;
			int aboveCell = posGrid + (int)GridManager.GridWidth;
			int belowCell = posGrid - (int)GridManager.GridWidth;

			// Right and left neighbours are skipped at row edges so the flood does not wrap
			// around. With width 50, cell 49 ends row 0 and cell 50 starts row 1, so they are not
			// neighbours.
			if (rightCell >= 0 && rightCell < GridManager.Grid.Length && (posGrid % GridManager.GridWidth) != (GridManager.GridWidth - 1))
            {
				GroundFillCreate(rightCell, levelEntity, memorize, fromFill);
            }

			if (leftCell >= 0 && leftCell < GridManager.Grid.Length && (posGrid % GridManager.GridWidth) != 0)
			{
				GroundFillCreate(leftCell, levelEntity, memorize, fromFill);
			}

			if (aboveCell >= 0 && aboveCell < GridManager.Grid.Length)
			{
				GroundFillCreate(aboveCell, levelEntity, memorize, fromFill);
			}

			if (belowCell >= 0 && belowCell < GridManager.Grid.Length)
			{
				GroundFillCreate(belowCell, levelEntity, memorize, fromFill);
			}
		}

		/// <summary>
		/// Marks a cell and its empty neighbours as open, recursively. It stops at ground, at cells
		/// already marked and at grid edges, and blocks row wrap the same way as GroundFillCreate.
		/// </summary>
		private static void ExcludeCellAndItsNeighbors(int posGrid, List<bool> excludedCells)
		{
			if (posGrid < 0 || posGrid >= GridManager.Grid.Length || excludedCells[posGrid] || GridManager.Grid[posGrid].GroundObject[LevelGround.GhostActive] != null)
			{
				return;
			}

			excludedCells[posGrid] = true;

			int rightCell = posGrid + 1;
			int leftCell = posGrid - 1;
			int aboveCell = posGrid + (int)GridManager.GridWidth;
			int belowCell = posGrid - (int)GridManager.GridWidth;

			if (rightCell >= 0 && rightCell < GridManager.Grid.Length && !excludedCells[rightCell] && (posGrid % GridManager.GridWidth) != (GridManager.GridWidth - 1))
			{
                ExcludeCellAndItsNeighbors(rightCell, excludedCells);
			}

			if (leftCell >= 0 && leftCell < GridManager.Grid.Length && !excludedCells[leftCell] && (posGrid % GridManager.GridWidth) != 0)
			{
				ExcludeCellAndItsNeighbors(leftCell, excludedCells);
            }

			if (aboveCell >= 0 && aboveCell < GridManager.Grid.Length && !excludedCells[aboveCell])
			{
				ExcludeCellAndItsNeighbors(aboveCell, excludedCells);
			}

			if (belowCell >= 0 && belowCell < GridManager.Grid.Length && !excludedCells[belowCell])
			{
				ExcludeCellAndItsNeighbors(belowCell, excludedCells);
			}
		}

		/// <summary>
		/// Loads each instance of one layer list and re-applies its custom prefab when idPrefab is
		/// above zero and found among the user's prefabs. Each instance is then turned to its
		/// disabled editing form. A null list is skipped.
		/// </summary>
		private static void LoadObjectFromList(List<LevelObjectInstance> val_objectInstance, bool val_memorize, bool val_addToData)
		{
			if (val_objectInstance == null)
				return;
			for (int i = 0; i < val_objectInstance.Count; i++)
			{
				Load(val_objectInstance[i], val_memorize, val_addToData, false);
                LevelObject.Custom custom = Main.UserData.elementPrefab.Find((LevelObject.Custom x) => x.iD == val_objectInstance[i].idPrefab);
                
				if (val_objectInstance[i].idPrefab > 0 && custom != null)
                {
                    val_objectInstance[i].levelObject.Customize(custom);
                }
				val_objectInstance[i].DisableLevelEntity(false);
			}
		}

		/// <summary>
		/// Reloads pipes and ground from levelData; used by ResetLevel, together with PlayStateAll
		/// below.
		/// </summary>
		private static void LoadAll()
		{
			LevelPipe.LoadAll(Settings.levelData.levelPipeData);
			LevelGround.LoadAll(Settings.levelData.levelGroundObjectData);
		}
		
		private static void PlayStateAll()
		{
			LevelPipe.PlayStateAll();
            LevelGround.PlayStateAll();
		}

		#endregion
	}
}
