/*
 * Keeps one placed level element as two things at once: the data that is saved (ids, position
 * x/y/z, flip f, rotation r, layer l, health, speeds, gravity code, permission flags, code blocks)
 * and the live GameObject built from a LevelObject prefab. New placements go through the
 * parameterized constructor, which builds the object and applies transform, physics, health and
 * custom-prefab overrides. Loaded instances use the parameterless constructor followed by
 * ReInitializeGameObject, which looks up their LevelObject in LevelManager.LevelObjectCur. Editor
 * edits change both the fields and the object, DisableLevelEntity, ActivateLevelEntity and Enable
 * switch between edit and play, and Delete plus the server callbacks use state and needsUpdate to
 * chain backend requests. Whenever l changes, the instance has to move to the matching
 * Settings.levelData.objectInstance list and be re-sorted.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Xml.Serialization;
using Newtonsoft.Json;
using Interfaces;
using UnityEngine.UI;
using BestHTTP.Examples;
using Renvevo.Api;
using Anima2D;
using UnityEngine.EventSystems;
using MoreMountains.CorgiEngine;
using System;
using Assets.Materials.physics;
using System.Linq;
using UnityEngine.SceneManagement;

namespace Renvevo.Level
{ 
    /// <summary>
    /// Fields marked NonSerialized and JsonIgnore are runtime-only and are rebuilt after loading
    /// (ReInitializeGameObject recreates obj, lastPos and the link to levelObject). The remaining
    /// public fields make up the stored form of the instance.
    /// </summary>
    [System.Serializable]
    public class LevelObjectInstance : IReinitializable,IReinitializableGameObject
    {
        // Level Object essential attributes
        // Id of the object instance.
        public int idBrickInstance;
        // Pointer to the prefab id. Save engine has prefab's id.
        public int BrickParent_idBrickParent;
        public int idBrickReference = -1;
        // Count all instance of level objects
        public static int instanceCount = 0;
        // If the Instance is a custom Prefab. Then the initial attributes are override by saved attributes from the prefabs.
        public int idPrefab = -1;
        // Object's scale
        [NonSerialized] [JsonIgnore] public float scaleX = 1, scaleY = 1, scaleZ = 1;
        // Object's size used for some positioning calculation.
        [NonSerialized] [JsonIgnore] [Tooltip("The size of the object in tiles horizontally (How many tiles this objet is horizontally)")] public uint tileX = 1;
        /// <summary>
        /// Move, CreateSelectionCollider and GetLimits size things from levelObject.tileSizeX and
        /// tileSizeY, not from these two fields.
        /// </summary>
        [NonSerialized] [JsonIgnore] [Tooltip("The size of the object in tiles vertically (How many tiles this objet is vertically)")] public uint tileY = 1;
        
        // Object's behaviour code Code Sample: "BlockInstance [{\"id_prefab\":26,\"type\":0,\"sType\":\"1203.2\",\"nType\":0,\"options\":{\"userSpeed\":1},\"idx\":0}]"
        public string blockString = string.Empty;
        // Object's don't move code.
        public string codeString = string.Empty;
        // Entity Layer. Used by colliders and Renderer.
        public string layerName = "Default";

        /// <summary>
        /// Move multiplies this by Time.deltaTime to get the Lerp factor, and Vector3.Lerp clamps
        /// that factor to 1. At 60 fps the factor is 80 × 0.0167 ≈ 1.33, so the object reaches its
        /// target in one frame. The factor only drops below 1 when dt &lt; 0.0125, that is, above
        /// 80 fps.
        /// </summary>
        [NonSerialized]
        [JsonIgnore]
        /// <summary>
        /// Set this as static to have predictable speed. If not, it would be framedependant.
        /// </summary>
        public static float lerpSpeed = 80;

        // PrefabBase is the base Level Object for the same interact (Ex: TurretBase is the base Level Object for the Turret Level Object). Can be null.
        // Level Object File is the different object the player place in the game with different prefabs.
        [NonSerialized]
        [JsonIgnore]
        public List<BlockInstance> blockList;
        // Contain all information about the prefabs. Set to null if levelobject doesn't have information
        [NonSerialized]
        [JsonIgnore]
        public LevelObject levelObject;
        // Prefabs used in the level.
        [NonSerialized]
        [JsonIgnore]
        public GameObject obj;
        [NonSerialized]
        [JsonIgnore]
        public GameObject shadow;
        // First Scripts attach to the object.
        [NonSerialized]
        [JsonIgnore]
        public IReinitializable[] reinitializableScript;
        // Position a the start
        [NonSerialized]
        [JsonIgnore]
        public List<Vector2> lastPos;
        /// <summary>
        /// Index into lastPos of the position currently shown. LastPosAdd points it at the entry it
        /// just appended, and LastPosBackward and LastPosForward step it by one.
        /// </summary>
        [NonSerialized]
        [JsonIgnore]
        public int lastPosCur;
        // Attach to the object
        [NonSerialized]
        [JsonIgnore]
        public GameObject selectionCollider;
        /// <summary>
        /// Static, so every instance shares these two UI zones. PositionCodeBlockZones parents each
        /// instance's "next" clones under child 0 of them, and when a zone is null the clone stays
        /// at the scene root.
        /// </summary>
        [NonSerialized]
        [JsonIgnore]
        public static Transform zoneCodeBlock;
        [JsonIgnore]
        public static Transform zoneCodeBlockLocked;
        // Flip Object using localScale.x. Accepted value: 1f(base) or -1f(flipped). Do not others floats because this parameter is used for checking if the object are flip or not.
        public float x, y, z, f, r;
        /// <summary>
        /// Layer index, used in several places at once. It builds the selection collider's physics
        /// layer name "Plan" + l, it is the key into Settings.levelData.objectInstance, it gives
        /// DECO sorting order l × 100, and GetSortingLayer maps 1 and 3 to named sorting layers.
        /// Any code that changes l must remove the instance from the old list first and add it to
        /// the new one, as SetGhost and LayerSwitch do.
        /// </summary>
        public int l;

        /// <summary>
        /// Time gathered in UpdateLongPressHealth since the last repeated health step.
        /// </summary>
        [NonSerialized]
        [JsonIgnore]
        public float timerCoefHealth;
        /// <summary>
        /// Delay before the next repeated step while health is long-pressed. Each step takes 0.15
        /// off it, with a floor of 0.05, so the delays run 0.5, 0.35, 0.2, 0.05, 0.05 and so on.
        /// </summary>
        [NonSerialized]
        [JsonIgnore]
        public float timeBeforeIncCoef = 0.5f;
        /// <summary>
        /// Amount passed to GuiEditManager.BtnValueHealthAdd on every repeat. This class never
        /// assigns it, so the caller sets it before the press is handled.
        /// </summary>
        [NonSerialized]
        [JsonIgnore]
        public int lastInputHealth;
        // Instance state for server transactions.
        [NonSerialized]
        [JsonIgnore]
        public LevelEditor.LevelObjectState state = LevelEditor.LevelObjectState.Default;
        // Automatically set for ask a call to server.
        [NonSerialized]
        [JsonIgnore]
        public bool needsUpdate = false;
        /// <summary>
        /// When true, the constructor puts the selection collider on the "Default" layer instead of
        /// "Plan" + l, and Delete makes no server request.
        /// </summary>
        public bool thumbnail = false;
        [NonSerialized]
        [JsonIgnore]
        public float posInGrid;
        // Say if the instance is surrounded in the 8 tiles around it.
        public bool surrounded = false;
        // For transparent status. Nothing else.
        public bool isGhost = false;
        public bool wasPlacedByLD;
        // Parameter used to know if action are available on the instance. Get reset at the first touch of the player.
        public bool editable = false;
        /// <summary>
        /// Editor permission flags. UpdateLocked sets locked to true only when all seven of them
        /// are false.
        /// </summary>
        public bool canMove = true;
        public bool canRotate = true;
        public bool canFlip = true;
        public bool canProgram = true;
        public bool canSetLayer = true;
        public bool canDelete = true;
        public bool canClone = true;
        /// <summary>
        /// Becomes true when the PhysicController is in UNITY mode at creation or reinitialization.
        /// Nothing in this class sets it back to false.
        /// </summary>
        public bool isUnityPhysic = false;
        [NonSerialized]
        [JsonIgnore]
        public bool locked = false;
        // Not needed. But we have to update backend when setting the attribute to false
        [NonSerialized]
        [JsonIgnore]
        public bool needsUpdateOriginal = false;
        /// <summary>
        /// Health the instance returns to. The constructor takes it from the held copy or from the
        /// prefab, and ReInitializeGameObject falls back to the saved health when it is 0.
        /// </summary>
        public int baseHealth;
        /// <summary>
        /// Index into Assets.Materials.physics.Substance.substanceList when the object is
        /// reinitialized.
        /// </summary>
        public int substanceID;
        public int mass;
        // PrefabBase Attributes
        // When the Uncontrollable Character with an input (ex: Bed) loose all his lives. 
        [NonSerialized]
        [JsonIgnore]
        public bool isUncontrollableCharacter = false;
        // Not yet used. Idea. Higher the entity is, more priority to the zorder calculation get.
        public int sortingOrder;
        // If the Level Object use gravity or not.
        public int gravity = 0;
        /// <summary>
        /// Health the user edits in the editor. AddHealth and SetHealth clamp it to the range 1 to
        /// levelObject.maxHealth.
        /// </summary>
        public int health;
        /// <summary>
        /// Kept equal to IABehaviour.Speed by EditMoveSpeed and AddMoveSpeed. Only AddMoveSpeed
        /// clamps it, to 1–10.
        /// </summary>
        public float moveSpeed;
        /// <summary>
        /// Clamped to 1–10 by AddFireSpeed, while EditFireSpeed stores any value as it is.
        /// </summary>
        public float fireSpeed;
        // When the instance is handle in the inventory, these infos are gather.
        public bool isCopy = false;
        /// <summary>
        /// Set to true by GetLimits when the collider's top-right corner falls outside the grid.
        /// Nothing in this class clears it.
        /// </summary>
        [NonSerialized]
        [JsonIgnore]
        public bool wasOutsideGrid;
        // Need this to stop this coroutine after.
        private Coroutine coroutine;
        // Layer the instance had before it was made a ghost.
        [NonSerialized]
        [JsonIgnore]
        private int layerBeforeGhost = -1;

        // Constructor for saving/loading instance from backend
        public LevelObjectInstance()
        {
            // Used for instances coming from the backend. levelObject, obj and lastPos stay null
            // here, so ReInitializeGameObject must run before any method that touches the
            // GameObject.
            instanceCount++;
            blockList = new List<BlockInstance>();
            state = LevelEditor.LevelObjectState.Default;
            needsUpdate = false;
        }
        /// <summary>
        /// Constructor for creating new Level Object Instance then Place it in Scene
        /// </summary>
        /// <param name="val_levelObject">The prefab to have access to instance placing</param>
        /// <param name="val_pos">The position of the object</param>
        /// <param name="val_flip">The flip of the object</param>
        /// <param name="val_rotation">The angle of the object</param>
        /// <param name="val_root">The parent when the instantiable is created</param>
        /// <param name="val_thumbnail">Not necessary. It is to stop colorUI at the first creation</param>
        /// <param name="customCode">To set custom code on creation (ex: when loading an instance from save engine)</param>
        public LevelObjectInstance(LevelObject val_levelObject, Vector2 val_pos, float val_flip, float val_rotation, GameObject val_root, bool val_thumbnail = false, string customCode = null)
        {
            // When the editor is holding a copied instance (isCopy), its speed and health are used
            // instead of the prefab defaults, so pasted objects keep their edited values. The cast
            // drops the fraction, so a speed of 3.7 becomes 3.
            int levelEditorMoveSpeed = LevelEditor.LevelObjectInstance != null && LevelEditor.LevelObjectInstance.isCopy ?
                                       (int)LevelEditor.LevelObjectInstance.moveSpeed : val_levelObject.speed;

            int levelEditorBaseHealth = LevelEditor.LevelObjectInstance != null && LevelEditor.LevelObjectInstance.isCopy ?
                                       LevelEditor.LevelObjectInstance.health : val_levelObject.baseHealth;

            state = LevelEditor.LevelObjectState.Default;
            needsUpdate = false;
            // Local id taken from LevelManager.NewElementID. CallbackCreate later treats a server
            // reply whose idBrickInstance is 0 as a creation to be undone.
            idBrickInstance = LevelManager.NewElementID;

            levelObject = val_levelObject;
            // We need this for PrefabDependency
            BrickParent_idBrickParent = levelObject.idBrickParent;
            // This writes startCodeString on the shared LevelObject, so it also affects every
            // later instance made from that LevelObject. It must run before CreateGameObject,
            // because CreateBlockList parses startCodeString into blockList.
            if (customCode != null)
            {
                levelObject.startCodeString = customCode;
            }

            instanceCount++;

            blockList = new List<BlockInstance>();
            lastPos = new List<Vector2>();
            // l has to be final before CreateGameObject, because CreateSelectionCollider picks the
            // "Plan" + l physics layer and CreateGameObjectLayer sorts on it.
            l = val_levelObject.GetDefaultInstanceLayer();
            if (val_levelObject.type == BrickType.DECO)
            {
                l = LevelEditor.DecoLayerDefault;
                layerName = LevelEditor.DecoLayerNameDefault;
            }

            // Builds obj, its block list and its selection collider, and registers it with the
            // layer sorter. Every later step in this constructor uses obj.
            CreateGameObject(levelObject.prefab, levelObject.type, true);

            baseHealth = levelEditorBaseHealth;
            substanceID = val_levelObject.substanceID;
            mass = val_levelObject.mass;

            x = val_pos.x;
            y = val_pos.y;
            z = 0;
            f = val_flip;
            r = val_rotation;
            // The AI's own speed is applied first and then replaced by levelEditorMoveSpeed a few
            // lines below. moveSpeed therefore ends up as the copy's or the prefab's value, unless
            // the custom-prefab block changes it further down.
            IABehaviour ia = obj.GetComponent<IABehaviour>();
            if(ia != null)
            {
                EditMoveSpeed(ia.Speed);
                ia.StopHang();
            }
            
            EditMoveSpeed(levelEditorMoveSpeed);
            fireSpeed = 1;
            
            if (obj.GetComponent<BlockManager>() != null)
            {
                obj.GetComponent<BlockManager>().getAnimators();
            }
            // The flip is only applied when f is negative, and it sets localScale.x to exactly -1.
            // The position is set before re-parenting, and since the parent setter keeps the world
            // position, the placement survives.
            obj.transform.position = new Vector3(x, y, z);
            obj.transform.eulerAngles = new Vector3(0, 0, r);
            if (this.f < 0)
            {
                obj.transform.localScale = new Vector3(Mathf.Sign(this.f), obj.transform.localScale.y, obj.transform.localScale.z);
            }
            obj.transform.parent = val_root.transform;

            var corgiController = obj.GetComponent<CorgiController>();

            // Current health starts equal to baseHealth, which is the copy's or the prefab's
            // value.
            health = baseHealth;

            PhysicController physicController = obj.GetComponent<PhysicController>();
            // Records whether the object is driven by Unity physics and pushes mass and substance
            // into the controller.
            if (physicController != null)
            {
                if(physicController.ActiveMode == PhysicController.PhysicMode.UNITY)
                {
                    isUnityPhysic = true;
                }
                physicController.mass = mass;
                physicController.SetSubstance(substanceID);
            }

            var healthComponent = obj.GetComponent<Health>();
            if (healthComponent != null)
            {
                healthComponent.SetInitialHealth(levelEditorBaseHealth);
            }

            // Gravity code 1 is forced for IA, CUSTOM, and LOGIC objects whose name lacks "Level",
            // but only when a Corgi controller has gravity on or the PhysicController's
            // gravityScale is non-zero. Everything else keeps levelObject.gravity. For example, an
            // IA object with Corgi gravity on gets 1, while a LOGIC object whose name contains
            // "Level" keeps the prefab value.
            if ((corgiController != null && corgiController.GravityStatus) || (physicController != null && physicController.gravityScale != 0))
            {
                if (levelObject.type == BrickType.IA || levelObject.type == BrickType.CUSTOM || (levelObject.type == BrickType.LOGIC && !obj.name.Contains("Level")))
                {
                    gravity = 1;
                }
                else
                {
                    gravity = levelObject.gravity;
                }
            }
            else
            {
                gravity = levelObject.gravity;
            }
            // Seeds the undo history with the placement position, so lastPosCur starts at 0.
            LastPosAdd(new Vector2(x, y));

            // Saved instance json containing all Level Object information (Custom)
            if (val_levelObject.custom != null) idPrefab = val_levelObject.custom.iD;
            // A saved custom prefab overrides gravity, health, speeds and the shared readableName.
            // moveSpeed is assigned here without calling EditMoveSpeed, so IABehaviour.Speed keeps
            // its earlier value. A new list is built so that adding or removing blocks on this
            // instance leaves the custom's list alone.
            if (idPrefab > 0)
            {
                gravity = val_levelObject.custom.gravity;
                health = val_levelObject.custom.health;
                moveSpeed = val_levelObject.custom.moveSpeed;
                fireSpeed = val_levelObject.custom.fireSpeed;
                levelObject.readableName = val_levelObject.custom.name;
                blockList = new List<BlockInstance>();
                for (int i = 0; i < val_levelObject.custom.blockList.Count; i++)
                {
                    blockList.Add(val_levelObject.custom.blockList[i]);
                }
            }

            thumbnail = val_thumbnail;

            // A thumbnail's selection collider stays on "Default" rather than a "Plan" layer.
            if (thumbnail)
            {
                selectionCollider.layer = LayerMask.NameToLayer("Default");
            }
            // DECO objects get the default deco layer and name on every renderer, with
            // sortingOrder l × 100. For example, layer 3 gives sortingOrder 300.
            if (levelObject.type == BrickType.DECO)
            {
                l = LevelEditor.DecoLayerDefault;
                layerName = LevelEditor.DecoLayerNameDefault;

                // For custom Renderer
                List<SpriteRenderer> spriteRenderer = new List<SpriteRenderer>(obj.GetComponentsInChildren<SpriteRenderer>());
                SpriteRenderer itselfSpriteRenderer = obj.GetComponent<SpriteRenderer>();
                if (itselfSpriteRenderer != null)
                {
                    spriteRenderer.Add(itselfSpriteRenderer);
                }
                foreach (SpriteRenderer spriteR in spriteRenderer)
                {
                    spriteR.sortingOrder = l * 100;
                    spriteR.sortingLayerName = layerName;   
                }
            }
        }

        // Copy Level Object information
        public void copyFrom(LevelObjectInstance copy)
        {
            // Both this instance and copy need a live obj. The gravity is also written into the
            // shared levelObject, and isCopy set to true is what the constructor checks on
            // LevelEditor.LevelObjectInstance.
            obj.transform.localRotation = copy.obj.transform.localRotation;
            obj.transform.localScale = copy.obj.transform.localScale;
            gravity = copy.gravity;
            levelObject.gravity = copy.gravity;
            EditMoveSpeed(copy.moveSpeed);
            fireSpeed = copy.fireSpeed;
            baseHealth = copy.baseHealth;
            health = copy.health;
            isCopy = true;

            // The code blocks come from copy.levelObject.custom, not from copy.blockList, so only
            // a custom-prefab source passes its blocks on.
            if (copy.levelObject.custom != null) {
                Debug.LogWarning("COPY CODE: " + copy.levelObject.custom.blockList.Count);
                blockList = new List<BlockInstance>();
                for(int i = 0; i < copy.levelObject.custom.blockList.Count; i++)
                {
                    blockList.Add(copy.levelObject.custom.blockList[i]);
                }
            }
        }

        // When Editor has initialized on the level loading, Level Object that were already placed will be instantiate again on game object's creation.
        public void ReInitializeGameObject(Transform val_root)
        {
            // Counts the instance and makes sure blockList exists, because JsonIgnore leaves it
            // unset when the instance was built through deserialization.
            instanceCount++;
            if (blockList == null)
            {
                blockList = new List<BlockInstance>();
            }
            LevelObject tempObj = null;

            // A custom LevelObject is only searched for when one of the user's element prefabs has
            // this parent id as its referenceID. The custom whose iD equals idPrefab is then given
            // the prefab of the non-custom LevelObject whose idBrickParent equals the custom's
            // referenceID.
            for (int i = 0; i < Main.UserData.elementPrefab.Count; i++)
            {
                if (Main.UserData.elementPrefab[i].referenceID == BrickParent_idBrickParent)
                {
                    tempObj = LevelManager.LevelObjectCur.Find(x =>
                      x.custom != null && x.custom.iD == idPrefab);
                    if (tempObj != null)
                    {
                        tempObj.prefab = LevelManager.LevelObjectCur.Find(x => x.idBrickParent == tempObj.custom.referenceID
                        && x.custom == null).prefab;
                        break;
                    }
                }
            }

            // Fallback: the first non-custom LevelObject with the same parent id.
            if (tempObj == null)
            {
                for(int i = 0; i < LevelManager.LevelObjectCur.Count; i++)
                {
                    if (LevelManager.LevelObjectCur[i].idBrickParent == BrickParent_idBrickParent && LevelManager.LevelObjectCur[i].custom == null)
                    {
                        tempObj = LevelManager.LevelObjectCur[i];
                        break;
                    }
                }
            }
            levelObject = tempObj;

            // With no LevelObject or no prefab, obj stays null. Enable, Move, MoveToDefault,
            // ActivateLevelEntity and DisableLevelEntity all return early in that case.
            if (levelObject == null)
            {
                return;
            }
            if (levelObject.prefab == null)
            {
                return;
            }
            // false keeps the blockList loaded from the backend, because CreateBlockList only
            // parses startCodeString when asked to initialize. The rotation r is not applied here,
            // since Enable does that.
            CreateGameObject(levelObject.prefab, levelObject.type, false);
            obj.transform.position = new Vector3(this.x, y, z);
            if (f < 0)
            {
                obj.transform.localScale = new Vector3(Mathf.Sign(this.f), obj.transform.localScale.y, obj.transform.localScale.z);
            }
            obj.transform.parent = val_root;
            // Substance and mass come from the LevelObject and overwrite the saved values.
            substanceID = levelObject.substanceID;
            mass = levelObject.mass;

            PhysicController physicController = obj.GetComponent<PhysicController>();
            if(physicController != null)
            {
                if (physicController.ActiveMode == PhysicController.PhysicMode.UNITY)
                {
                    isUnityPhysic = true;
                }
                physicController.mass = levelObject.mass;
                // Uses the substance stored at substanceID. When that entry is null, the existing
                // substance gets a freshly instantiated copy of the default physics material
                // instead.
                if (Assets.Materials.physics.Substance.substanceList[substanceID] != null)
                {
                    physicController.substance = Assets.Materials.physics.Substance.substanceList[substanceID];   
                }
                else
                {
                    physicController.substance.materialPhysic = UnityEngine.Object.Instantiate(PhysicEvents.Instance.defaultMaterial);
                }
            }
            // Example: a saved baseHealth of 0 and health of 5 make both 5. A baseHealth of 3 and
            // health of 5 reset health to 3.
            if(baseHealth == 0)
            {
                baseHealth = health;
            }

            var corgiController = obj.GetComponent<CorgiController>();
            if (corgiController != null)
            { 
                // Only gravity code 1 turns Corgi gravity on, while codes 0 and 2 leave it off.
                corgiController.ActivateGravity(gravity == 1);
            }

            var ia = obj.GetComponent<IABehaviour>();
            if (ia != null)
            {
                ia.Speed = moveSpeed;
            }

            // lastPos is not saved, so its first entry here is the loaded position.
            if (lastPos == null)
            {
                lastPos = new List<Vector2>();
                LastPosAdd(new Vector2(x, y));
            }
            health = baseHealth;
            var healthComponent = obj.GetComponent<Health>();
            if (healthComponent != null)
            {
                healthComponent.SetInitialHealth(health);
            }
        }

        public void saveCodeString()
        {
            // Serializes blockList with Json.NET into the shared LevelObject. CreateBlockList
            // reads that same string back with LitJson for new instances whose blockList is empty.
            this.levelObject.startCodeString = JsonConvert.SerializeObject(blockList);
        }

        // When a terminal has entered play mode. Launch this function to activate every instantiable's scripts.
        public void Enable()
        {
            // Play-mode entry point. It reapplies the saved rotation and flip, because drag,
            // rotation or physics may have changed the transform. An f of 0 is treated as unset
            // and leaves the scale alone.
            if(obj == null)
            {
                return;
            }
            obj.transform.eulerAngles = new Vector3(0, 0, r);
            if (f != 0)
            {
                obj.transform.localScale = new Vector3(Mathf.Sign(f), obj.transform.localScale.y, obj.transform.localScale.z);
            }
            // LOGIC objects keep their scripts idle and stay under their current parent.
            if (levelObject.type == BrickType.LOGIC)
            {
                return;
            }
            // add Enable
            reinitializableScript = obj.GetComponents<IReinitializable>();
            int max = reinitializableScript.Length;
            for (int i = 0; i < max; ++i)
            {
                reinitializableScript[i].Enable();
            }

            obj.transform.SetParent(LevelManager.RootElement);
        }

        public void LastPosAdd(Vector2 val_pos)
        {
            if (lastPos == null)
            {
                lastPos = new List<Vector2>();
            }
            // Example: with 2 entries the cursor becomes 2 and the list grows to 3. New entries
            // are always appended at the end, and any entries past the old cursor are kept.
            lastPosCur = lastPos.Count;
            lastPos.Add(val_pos);
        }


        /// <summary>
        /// Needs lastPosCur ≥ 1 before the call, since the decremented value indexes lastPos
        /// directly. val_temp is false, so the stored world position is used without grid snapping.
        /// </summary>
        public void LastPosBackward()
        {
            lastPosCur--;
            Move(lastPos[lastPosCur], false, false);
        }

        /// <summary>
        /// Needs lastPosCur below lastPos.Count - 1 before the call. Like LastPosBackward, it moves
        /// straight to the stored world position.
        /// </summary>
        public void LastPosForward()
        {
            lastPosCur++;
            Move(lastPos[lastPosCur], false, false);
        }

        /// <summary>
        /// Stores x and y first, so the saved data always matches the target even when a
        /// Rigidbody2D only reaches it on the next physics step. The argument is a Vector2, so any
        /// z is dropped, and a transform move puts z at 0.
        /// </summary>
        private void MoveGameObject(Vector2 val_pos)
        {
            this.x = val_pos.x;
            this.y = val_pos.y;

            if (obj.GetComponent<Rigidbody2D>() != null)
            {
                obj.GetComponent<Rigidbody2D>().MovePosition(val_pos);
            }
            else
            {
                obj.transform.position = val_pos;
            }
        }

        // Move the object anywhere in the grid. Called when the object is touch by the player
        public void Move(Vector2 val_pos, bool val_lerp, bool val_temp = true)
        {

            if (obj == null)
            {
                Debug.LogWarning("Move: obj is null!");
                return;
            }
            // The first grandchild under child 0 is shown only while the move is lerping
            // (dragging) and is hidden on a final placement.
            if(obj.transform.childCount > 0)
            {
                if (obj.transform.GetChild(0).childCount > 0)
                {
                    obj.transform.GetChild(0).GetChild(0).gameObject.SetActive(val_lerp);
                }
            }

            Vector3 finalPos;
            // With val_temp, val_pos is a screen point. It is snapped to the grid floor, moved by
            // half a tile per tile of footprint, then moved back by floor(tiles/2). With TileSize
            // 1 and a snap at x=5: width 1 gives 5.5, width 2 gives 5+1-1=5, and width 3 gives
            // 5+1.5-1=5.5. Odd widths land on tile centers and even widths on tile edges.
            if (val_temp)
            {
                finalPos = GridManager.Instance.GridTools.SnapPointFromScreenPos(val_pos, GridTools.SnapRule.FLOOR);
                finalPos = new Vector2(finalPos.x + (levelObject.tileSizeX * (GridManager.Instance.TileSize / 2.0f)), finalPos.y + (levelObject.tileSizeY * (GridManager.Instance.TileSize / 2.0f)));
                finalPos.x -= Mathf.FloorToInt(levelObject.tileSizeX * 0.5f);
                finalPos.y -= Mathf.FloorToInt(levelObject.tileSizeY * 0.5f);
            }
            else
            {
                finalPos = val_pos;
            }

            // A lerping drag moves only part of the way each frame. MoveGameObject drops the z of
            // 1 in the target.
            if (val_lerp)
            {
                MoveGameObject(Vector3.Lerp(obj.transform.position, new Vector3(finalPos.x, finalPos.y, 1), lerpSpeed * Time.deltaTime));
            }
            else
            {
                MoveGameObject(finalPos);
            }

            // Only a final drop of a non-PIPE, non-TILE object spawns the dust effect, sized from
            // the selection collider. If the level is published, it also switches the publish
            // feedback image and text to entry 2.
            if (!val_lerp)
            {
                if (levelObject.type != BrickType.PIPE && levelObject.type != BrickType.TILE)
                {
                    GuiEditManager.CreateDustVFX(selectionCollider.GetComponent<BoxCollider2D>().size, obj.transform, obj.transform);
                    if (Settings.levelData.published)
                    {
                        GuiEditManager.Instance.publishFeedBack.GetComponent<Image>().sprite = GuiEditManager.Instance.publishImage[2];
                        GuiEditManager.Instance.publishFeedBack.transform.GetChild(0).GetComponent<Text>().text = I2.Loc.LocalizationManager.GetTermTranslation(GuiEditManager.Instance.publishText[2]);
                    }
                }
            }
            // The highlight square always uses the snapped val_pos, even when val_temp is false.
            GridManager.Instance.GridDisplay.SetColoredSquarePos(GridManager.Instance.GridTools.SnapPointFromScreenPos(val_pos, GridTools.SnapRule.FLOOR), true);
        }

        public void MoveToDefault()
        {
            if (obj == null)
            {
                Debug.LogWarning("MoveToDefault: obj is null!");
                return;
            }
            // Puts the transform back on the stored x and y. Assigning a Vector2 sets z to 0.
            obj.transform.position = new Vector2(x, y);
        }

        // Flip the object
        public void Flip(float val_eulerAngle)
        {
            // Each call inverts the current sign of localScale.x, and f is read back from the
            // result, so f stays at ±1. Every type except DECO and LOGIC is expected to carry an
            // IABehaviour.
            obj.transform.localScale = new Vector3(-obj.transform.localScale.x, obj.transform.localScale.y, obj.transform.localScale.z);
            f = Mathf.Sign(obj.transform.localScale.x);
            if (levelObject.type != BrickType.DECO && levelObject.type != BrickType.LOGIC)
            {
                obj.GetComponent<IABehaviour>().isStartingFliped = f < 0;
            }
        }

        // Rotate the object from his first angle value.
        public void Rotate(float val_eulerAngle)
        {
            // The angle is added to the current eulerAngles, which Unity reports in 0–360, and r
            // is stored from the raw sum. For example, 350 + 90 stores r = 440, which GetAngle
            // then returns as 440.
            Vector3 RotationV = obj.transform.eulerAngles + new Vector3(0, 0, val_eulerAngle);
            obj.transform.rotation = Quaternion.Euler(RotationV);
            r = RotationV.z;
        }

        // Add gravity to the object
        public void AddGravity(bool val_bool)
        {
            // Gravity codes as read by ActivateLevelEntity: 1 means gravity on, 2 means no gravity
            // and no interactivity, and 0 means no gravity but still interactive. This method only
            // ever sets 1 or 2. With gravity on in UNITY physics mode, the Corgi controller is
            // turned off instead of toggled, and the object is expected to have one.
            gravity = val_bool ? 1 : 2;
            var corgiController = obj.GetComponent<CorgiController>();
            var physicController = obj.GetComponent<PhysicController>();

            if (gravity == 1 && physicController != null && physicController.ActiveMode == PhysicController.PhysicMode.UNITY)
            {
                corgiController.enabled = false;
            }
            else if (corgiController != null)
            {
                corgiController.ActivateGravity(val_bool);
            }
            // Keeps Rigidbody2D gravity in line with the choice: scale 1 or 0.
            var rigidbody = obj.GetComponent<Rigidbody2D>();
            if (rigidbody != null)
            {
                rigidbody.gravityScale = val_bool ? 1 : 0;
            }


        }

        // Called when long pressing the health in the editor.
        public void UpdateLongPressHealth()
        {
            // Called every frame while the health control is held. A step fires once the gathered
            // time reaches the current delay, and the delay then shortens (see timeBeforeIncCoef).
            timerCoefHealth += Time.deltaTime;
            if (timerCoefHealth >= timeBeforeIncCoef)
            {
                timerCoefHealth = 0;
                timeBeforeIncCoef -= 0.15f;
                timeBeforeIncCoef = Mathf.Max(timeBeforeIncCoef, 0.05f);
                GuiEditManager.Instance.BtnValueHealthAdd(lastInputHealth);
            }
        }
        // Call this for health by +1 or -1 
        public void AddHealth(int val_int)
        {
            // Without a Health component, nothing changes, not even the health field.
            var health = obj.GetComponent<Health>();
            if (health == null)
            {
                return;
            }
            // Example: health 1 with -1 clamps back to 1. Health at maxHealth with +1 stays at
            // maxHealth.
            this.health = Mathf.Clamp(this.health + val_int, 1, levelObject.maxHealth);
            health.SetInitialHealth(this.health);
        }

        // Used for custom level bricks
        public void SetHealth(int newHealth)
        {
            // Same clamp as AddHealth, but with an absolute value. An out-of-range newHealth is
            // pulled into 1 to maxHealth.
            var health = obj.GetComponent<Health>();
            if (health == null)
            {
                return;
            }
            this.health = newHealth;
            this.health = Mathf.Clamp(this.health, 1, levelObject.maxHealth);
            health.SetInitialHealth(this.health);
        }

        // Call this for movespeed by +1 or -1 
        public void AddMoveSpeed(int val_int)
        {
            // Example: 10 + 1 stays 10 and 1 − 1 stays 1. The AI speed is kept in step.
            moveSpeed = Mathf.Clamp(moveSpeed + val_int, 1, 10);
            IABehaviour ia = obj.GetComponent<IABehaviour>();
            if (ia != null)
            {
                ia.Speed = moveSpeed;
            }
        }

        // Call this for firespeed by +1 or -1 
        public void AddFireSpeed(int val_int)
        {
            fireSpeed = Mathf.Clamp(fireSpeed + val_int, 1, 10);
        }
        public void EditMoveSpeed(float val_value)
        {
            // Unlike AddMoveSpeed this does not clamp, so the constructor and copyFrom can pass
            // any value through.
            moveSpeed = val_value;
            IABehaviour ia = obj.GetComponent<IABehaviour>();
            if (ia != null)
            {
                ia.Speed = moveSpeed;
            }
        }

        public void EditFireSpeed(float val_value)
        {
            fireSpeed = val_value;
        }

        // 1st gui editor use that list to select different sentences in sentence box. Condition changed
        public bool IsReferencableAsUnit()
        {
            // Only IA, OBJECT and CHECKPOINT instances count as units.
            return levelObject.type == BrickType.IA || levelObject.type == BrickType.OBJECT || levelObject.type == BrickType.CHECKPOINT;
        }

        // Used for custom level bricks
        public int GetLife()
        {
            // Prefers the live Health component, then CharacterBehavior, and returns 0 when
            // neither exists.
            var health = obj.GetComponent<Health>();
            var charBehav = obj.GetComponent<CharacterBehavior>();

            if (health != null)
            {
                return health.CurrentHealth;
            }

            if (charBehav != null)
            {
                return charBehav.CurrentHealth;
            }

            return 0;
        }

        // Used for custom level bricks
        public int GetAngle()
        {
            // Rounds the stored r, which can go beyond 360 (see Rotate).
            return Mathf.RoundToInt(r);
        }

        // Used for custom level bricks
        public int GetPosX()
        {
            // Reads the live transform rather than the stored x, so during play it follows the
            // moving object.
            return Mathf.RoundToInt(obj.transform.position.x);
        }

        // Used for custom level bricks
        public int GetPosY()
        {
            return Mathf.RoundToInt(obj.transform.position.y);
        }

        // Used for custom level bricks
        public int GetFireSpeed()
        {
            return Mathf.RoundToInt(fireSpeed);
        }

        // Used for custom level bricks
        public int GetMoveSpeed()
        {
            return Mathf.RoundToInt(moveSpeed);
        }

        // Used for custom level bricks
        public bool GetGroundTouch()
        {
            // False when there is no IABehaviour.
            var ia = obj.GetComponent<IABehaviour>();
            return ia != null && ia.IsGrounded();
        }
        private void CreateBlockList(bool val_initialize)
        {
            // The BlockManager and its two "next" UI clones are created only once per obj. If the
            // "next" resource is missing, the method returns before any code is parsed.
            if (obj.GetComponent<BlockManager>() == null)
            {
                BlockManager blockManager = obj.AddComponent<BlockManager>();
                blockManager.BrickInst = this;

                GameObject nextPrefab = Resources.Load<GameObject>("next");
                if (nextPrefab == null)
                {
                    Debug.LogError("Resource 'next' wasn't found!");
                    return;
                }
                PositionCodeBlockZones(nextPrefab, blockManager);
            }

            // Code is parsed only when all of these hold: initialization was asked for, codeString
            // is neither null nor "0", startCodeString has text, and blockList is still empty.
            // This way existing blocks are never replaced. startCodeString must be a JSON array,
            // and each element goes through BlockInstance.loadFromJson.
            if (val_initialize && codeString != null && codeString != "0" && !string.IsNullOrEmpty(levelObject.startCodeString) && blockList.Count == 0)
            {
                blockList = new List<BlockInstance>();
                LitJson.JsonData dataArr = LitJson.JsonMapper.ToObject(levelObject.startCodeString);

                if (dataArr != null)
                {
                    for (int i = 0; i < dataArr.Count; i++)
                    {
                        blockList.Add(new BlockInstance().loadFromJson(dataArr[i]));
                    }
                }
            }
        }
        private void PositionCodeBlockZones(GameObject nextPrefab, BlockManager blockManager)
        {
            // Each instance owns two clones, one per code zone, and Delete and DeleteLocal destroy
            // both. Each clone becomes the first child of its zone's child 0, with unit scale,
            // zero local position and zero sizeDelta.
            blockManager.next = GameObject.Instantiate(nextPrefab);
            blockManager.nextLocked = GameObject.Instantiate(nextPrefab);
            if (zoneCodeBlock != null)
            {
                RectTransform nextRT = blockManager.next.GetComponent<RectTransform>();
                nextRT.SetParent(zoneCodeBlock.transform.GetChild(0));
                nextRT.SetAsFirstSibling();
                nextRT.localScale = Vector3.one;
                nextRT.localPosition = Vector3.zero;
                nextRT.sizeDelta = Vector3.zero;
            }
            if (zoneCodeBlockLocked != null)
            {
                RectTransform nextRTL = blockManager.nextLocked.GetComponent<RectTransform>();
                nextRTL.SetParent(zoneCodeBlockLocked.transform.GetChild(0));
                nextRTL.SetAsFirstSibling();
                nextRTL.localScale = Vector3.one;
                nextRTL.localPosition = Vector3.zero;
                nextRTL.sizeDelta = Vector3.zero;
            }
        }

        private void CreateSelectionCollider()
        {
            // Puts the new object into edit state before the collider exists. On first creation
            // selectionCollider is still null, so DisableLevelEntity skips its collider part.
            DisableLevelEntity(true);

            // The name "SelectionCollider" must stay, because ActivateLevelEntity finds the child
            // by it. Its box covers tileSizeX × tileSizeY world units centered on obj, and its
            // layer ends up as "Plan" + l, replacing obj's layer.
            selectionCollider = new GameObject("SelectionCollider");
            if(levelObject.type == BrickType.TILE)
            {
                selectionCollider.tag = "Tile";
                obj.tag = "Tile";
            }
            selectionCollider.transform.SetParent(obj.transform);
            selectionCollider.transform.position = obj.transform.position;
            selectionCollider.layer = obj.layer;
            BoxCollider2D boxCol = selectionCollider.AddComponent<BoxCollider2D>();
            boxCol.size = new Vector2(levelObject.tileSizeX, levelObject.tileSizeY);
            selectionCollider.layer = LayerMask.NameToLayer("Plan" + l);
            // Reapplies the ghost look after loading, because SetGhost needs the selection
            // collider to exist.
            if (isGhost)
            {
                SetGhost(true);
            }
        }

        private void CreateGameObjectTile()
        {
            // Tiles are built from scratch instead of from a prefab: a SpriteRenderer showing the
            // LevelObject's thumbnail and a Tile component with box collision.
            obj = new GameObject("Object");
            SpriteRenderer spriteRenderer = obj.AddComponent<SpriteRenderer>();
            spriteRenderer.sprite = levelObject.thumbnail;

            Tile tile = obj.AddComponent<Tile>();
            TileDataRenvevo td = new TileDataRenvevo();
            td.Sprite = levelObject.thumbnail;
            td.Collision = CollisionType.Box;
            tile.SetData(obj, td);
            tile.ColliderSwitch(CollisionType.Box);
        }

        private void CreateShadowTile()
        {
            shadow = new GameObject("Shadow");
            SpriteRenderer spriteRenderer = obj.AddComponent<SpriteRenderer>();
            spriteRenderer.sprite = levelObject.thumbnail;
            spriteRenderer.color = new Color(0, 0, 0);
        }

        private void CreatePlacableGameObject(GameObject val_prefab, bool val_initializeBlockList)
        {
            // A null prefab leaves obj null, and CreateGameObject then skips the collider and
            // layer steps.
            if (val_prefab == null)
            {
                return;
            }

            obj = GameObject.Instantiate(val_prefab);
            // Objects with a PhysicController always end up with an IABehaviour, which the speed
            // and grounding code relies on.
            if (obj.GetComponent<IABehaviour>() == null && obj.GetComponent<PhysicController>() != null)
            {
                obj.AddComponent<IABehaviour>();
            }

            if (levelObject.type != BrickType.DECO)
            {
                CreateBlockList(val_initializeBlockList);
            }
        }

        public void CreateGameObjectLayer()
        {
            // Inserts this instance into the level's layer sorter at its current layer.
            Settings.levelData.layerSorterManager.InsertSorted(this);
        }

        /// <summary>
        /// Same as CreateGameObjectLayer, but sorts the instance into the sorter's UI ordering.
        /// </summary>
        public void SetLayerAboveUI()
        {
            Settings.levelData.layerSorterManager.InsertSortedInUI(this);
        }

        public void ColliderLayer()
        {
                // Must be called after l changes, so that selection raycasts use the matching
                // "Plan" layer.
                selectionCollider.layer = LayerMask.NameToLayer("Plan" + l);
        }

        // Called after creating instance. Take BrickType, to know how to init the object to the scene (text)
        private void CreateGameObject(GameObject val_prefab, BrickType val_type, bool val_initializeBlockList)
        {
            // TILE objects come from the thumbnail and everything else from the prefab. The
            // collider and layer sorting only follow when an object was actually made.
            if (val_type == BrickType.TILE)
            {
                CreateGameObjectTile();
            }
            else
            {
                CreatePlacableGameObject(val_prefab, val_initializeBlockList);
            }

            if (obj != null)
            {
                CreateSelectionCollider();
                CreateGameObjectLayer();
            }
        }

        // Set transparent attribute
        public void SetGhost(bool enable)
        {
            float val_alpha = 1;
            // Ghosts are moved to layer 1, which GetSortingLayer maps to "GhostObjects", and shown
            // at 40% alpha. Turning the ghost off restores the layer it had before, or the default
            // layer when that is not known.
            int index = l;
            // Example: enabling on l = 2 remembers 2 and moves to 1, and disabling then returns to
            // 2. Enabling while already on 1 keeps the earlier remembered layer. Disabling when l
            // is not 1 keeps l as it is.
            if (enable)
            {
                val_alpha = 0.4f;
                if (l != 1)
                {
                    layerBeforeGhost = l;
                }
                index = 1;
            }
            else if (l == 1)
            {
                index = layerBeforeGhost >= 0 ? layerBeforeGhost : (levelObject.type == BrickType.DECO ? LevelEditor.DecoLayerDefault : levelObject.GetDefaultInstanceLayer());
            }
            {List<SpriteRenderer> val_list = new List<SpriteRenderer>(obj.GetComponentsInChildren<SpriteRenderer>());
            foreach (SpriteRenderer r in val_list)
            {
                Color tempColor = r.color;
                tempColor.a = val_alpha;
                r.color = tempColor;
            }}
            {List<SpriteMeshInstance> val_list = new List<SpriteMeshInstance>(obj.GetComponentsInChildren<SpriteMeshInstance>());
            foreach (SpriteMeshInstance r in val_list)
            {
                Color tempColor = r.color;
                tempColor.a = val_alpha;
                r.color = tempColor;
            }}
            if (obj.GetComponent<SpriteRenderer>() != null)
            {
                Color tempColor = obj.GetComponent<SpriteRenderer>().color;
                tempColor.a = val_alpha;
                obj.GetComponent<SpriteRenderer>().color = tempColor;
            }
            if (obj.GetComponent<SpriteMeshInstance>() != null)
            {
                Color tempColor = obj.GetComponent<SpriteMeshInstance>().color;
                tempColor.a = val_alpha;
                obj.GetComponent<SpriteMeshInstance>().color = tempColor;
            }
                // Membership must leave the old layer's list before l changes, then join the new
                // one and be re-sorted.
                Settings.levelData.objectInstance[l].Remove(this);
                l = index;
            selectionCollider.layer = LayerMask.NameToLayer("Plan" + l);
                Settings.levelData.objectInstance[l].Add(this);
            Settings.levelData.layerSorterManager.InsertSorted(this);

            // Set last, so CreateSelectionCollider and DisableLevelEntity see the final ghost
            // state.
            isGhost = enable;
        }

        // Set Level Entities components
        public void ActivateLevelEntity()
        {
            // Play-mode setup. It turns on animation and AI, resets behaviour and health,
            // re-enables enemy triggers and hides the selection collider.
            if (obj == null)
            {
                return;
            }

            if (obj.GetComponent<Animator>() != null)
            {
                obj.GetComponent<Animator>().enabled = true;
            }
            if (obj.GetComponent<LevelObjectBehavior>() != null)
            {
                obj.GetComponent<LevelObjectBehavior>().ResetBehavior();
            }
            if (obj.GetComponent<Health>() != null)
            {
                obj.GetComponent<Health>().ResetHealth();
            }

            if (obj.GetComponent<AISimpleWalk>() != null)
            {
                obj.GetComponent<AISimpleWalk>().enabled = true;
            }

            if(obj.GetComponentInChildren<PathFollow>() != null)
            {
                obj.GetComponentInChildren<PathFollow>().enabled = true;
            }

            ActivateDamageCollider();

            var selectionCollider = obj.transform.Find("SelectionCollider");
            if(selectionCollider != null)
            {
                selectionCollider.gameObject.SetActive(false);
            }
            var controller = obj.GetComponent<CorgiController>();
            var physicController = obj.GetComponent<PhysicController>();
            // Gravity code 2 disables interactivity. Codes 0 and 2 run simulated physics with
            // Corgi gravity off. Code 1 switches to Unity physics when the controller allows it,
            // and otherwise to simulated physics with Corgi gravity on. Objects with a
            // PhysicController are expected to also carry a CorgiController.
            if (physicController != null)
            {
                physicController.ResetLevitateState();
                physicController.DisableInteractivity(gravity == 2);
                physicController.SetGravityImpact(gravity == 1);
                if (gravity == 2 || gravity == 0)
                {
                    physicController.ChangePhysicMode(PhysicController.PhysicMode.SIMULATED);
                    controller.ActivateGravity(gravity == 1);
                }
                else if (gravity == 1)
                {
                    if (physicController.CanSwitchToUnityPhysics)
                    {
                        physicController.ChangePhysicMode(PhysicController.PhysicMode.UNITY);
                    }
                    else
                    {
                        physicController.ChangePhysicMode(PhysicController.PhysicMode.SIMULATED);
                        controller.ActivateGravity(gravity == 1);
                    }
                }
            }
            else if (controller != null)
            {
                controller.enabled = true;
                controller.ActivateGravity(gravity == 1);
            }

            // Ghosts take no part in play: the whole object is deactivated and its edge collider
            // turned off.
            if (this.isGhost)
            {
                this.obj.SetActive(false);
                if (this.obj.GetComponent<EdgeCollider2D>())
                    this.obj.GetComponent<EdgeCollider2D>().enabled = false;
            }
        }

        private void ActivateDamageCollider()
        {
            // Only objects with EnemyBehavior are affected. Every trigger Collider2D on them and
            // their children is turned back on.
            if (obj.GetComponent<EnemyBehavior>() != null)
            {
                Collider2D[] colliders = obj.GetComponentsInChildren<Collider2D>();
                for (int i = 0; i < colliders.Length; i++)
                {
                    if (colliders[i].isTrigger)
                    {
                        colliders[i].enabled = true;
                    }
                }
            }
        }

        // Reset components whe pressing the replay button.
        public void DisableLevelEntity(bool returnToEdit = true)
        {
            // Returns to edit state. The object is reactivated first, because ActivateLevelEntity
            // deactivates ghosts.
            if (obj == null)
            {
                Debug.LogError("desactivateGameObject: obj is null! idBrickParent : " + BrickParent_idBrickParent);
                return;
            }

            obj.SetActive(true);

            EnemyBehavior enemyBehavior = obj.GetComponent<EnemyBehavior>();
            if (enemyBehavior != null)
            {
                enemyBehavior.ResetBehavior();
            }

            if (obj.GetComponent<Health>() != null)
            {
                obj.GetComponent<Health>().ResetHealth();
            }

            var physicController = obj.GetComponent<PhysicController>();
            if (physicController != null)
            {
                // Objects with gravity code 2 go back to simulated physics when returning to the
                // editor. All physics objects lose interactivity and gravity while editing.
                if (returnToEdit && gravity == 2)
                {
                    physicController.ChangePhysicMode(PhysicController.PhysicMode.SIMULATED);
                }
                physicController.DisableInteractivity(true);
                physicController.SetGravityImpact(false);
            }

            // Outside scenes whose name contains "Lesson", a Helper-tagged object keeps only its
            // "DialogueZone" box collider on and returns here. Its Corgi controller, AI and
            // selection collider are left as they are.
            if (obj.CompareTag("Helper"))
            {
                if (!SceneManager.GetActiveScene().name.Contains("Lesson"))
                {
                    var colliders = obj.GetComponentsInChildren<BoxCollider2D>();
                    foreach(BoxCollider2D collider in colliders)
                    {
                        collider.enabled = false;
                    }
                    obj.transform.Find("DialogueZone").GetComponent<BoxCollider2D>().enabled = true;
                    return;
                }
            }
            if (obj.GetComponent<Rigidbody2D>() != null)
            {
                    obj.GetComponent<Rigidbody2D>().collisionDetectionMode = CollisionDetectionMode2D.Discrete;
            }
            
            if (obj.GetComponent<CorgiController>() != null)
            {
                obj.GetComponent<CorgiController>().enabled = false;
                obj.GetComponent<CorgiController>().ResetAppearence();
            }
            if (obj.GetComponent<AISimpleWalk>() != null)
            {
                obj.GetComponent<AISimpleWalk>().enabled = false;
            }

            if(obj.GetComponentInChildren<PathFollow>() != null)
            {
                obj.GetComponentInChildren<PathFollow>().enabled = false;
            }

            if (physicController != null)
            {
                physicController.DisableColliders();
            }
            // The selection box is switched off first. In Adventure mode with a non-default
            // adventure type, a LevelStart object keeps it off. Every other object gets it back
            // on, and ghosts have their collider child hidden.
            if (selectionCollider != null)
            {
                selectionCollider.GetComponent<BoxCollider2D>().enabled = false;
            }

            // When in Adventure, don't enable Selection Collider UI 
            if (Settings.state == Settings.State.Adventure && Settings.levelData.adventure.type != LevelData.Adventure.AdventureType.Default && obj.name.Contains("LevelStart"))
            {
                return;
            }
            if (selectionCollider != null)
            {
                if (isGhost)
                {
                    selectionCollider.gameObject.SetActive(false);
                }
                else
                {
                    selectionCollider.gameObject.SetActive(true);
                }
                selectionCollider.GetComponent<BoxCollider2D>().enabled = true;
            }
        }

        // Freeze state of a character
        public void SetObjectFreezeState(bool freeze)
        {
            if (obj == null)
            {
                Debug.LogWarning("obj should not be null");
                return;
            }
            // A CharacterBehavior handles its own freezing. Other objects freeze their Corgi
            // controller and stop all their block actions. Unfreezing does not set play back to
            // true here.
            var charBehav = obj.GetComponent<CharacterBehavior>();
            if (charBehav != null)
            {
                charBehav.SetFreezeState(freeze);
            }
            else
            {
                var corController = obj.GetComponent<CorgiController>();
                if(corController != null)
                {
                    corController.isFrozen = freeze;
                }
                var blockManager = obj.GetComponent<BlockManager>();
                if (blockManager != null && blockManager.ExAct != null)
                {
                    foreach (ExecuteActions ea in blockManager.ExAct)
                    {
                        ea.play = false;
                    }
                }
            }
        }

        public void CallbackCreate(System.Object val_objectFromServer, int errorCode = -1)
        {
            // An instance deleted while its creation request was pending is now removed on the
            // server as well as locally.
            if (this.state == LevelEditor.LevelObjectState.Destroyed)
            {
                Api.ApiConnection.ElementDelete(this, null);
                DeleteLocal(true);
                return;
            }
            else if (val_objectFromServer == null)
            {
                // A failed creation refunds the inventory count, unless the user is god or the
                // workshop is enabled, and updates the "x" + count label. The object is then
                // removed locally. DeleteLocal only needs a non-null argument, hence true.
                if (Main.UserData.inventory.ContainsKey(levelObject.idBrickParent) && !Main.UserData.god &&
                    Main.UserData.workshopState != (int)Main.WorkshopState.Enabled)
                {
                    Main.UserData.inventory[levelObject.idBrickParent]++;
                    LevelEditor.ThumbnailText[LevelManager.LevelObjectCur.Find(x => levelObject.idBrickParent == x.idBrickParent).idBrickParent].text = "x" + Main.UserData.inventory[levelObject.idBrickParent];
                }
                DeleteLocal(true);
                return;
            }
            else
            {
                // On success, custom-prefab values from the server reply are applied to the live
                // object.
                LevelObjectInstance brickInstance = (LevelObjectInstance)val_objectFromServer;
                if (brickInstance.idPrefab > 0)
                {
                    InitParamWithPrefab(brickInstance);
                }

                // A reply with id 0 undoes the placement. The object is destroyed and removed from
                // its layer list, but it stays in levelObject.Instances.
                if (brickInstance.idBrickInstance == 0)
                {
                    // destroy object
                    UnityEngine.Object.DestroyImmediate(obj);
                    Settings.levelData.objectInstance[l].Remove(this);
                    return;
                }
                else
                {
                    ContentFonction.instance.AddToUnitPanel(this);
                }

                // Edits made while the creation was pending are sent as one update, except in
                // Adventure, and the flag is cleared in both cases.
                if (needsUpdate)
                {
                    if (Settings.state != Settings.State.Adventure)
                    {
                        Api.ApiConnection.ElementUpdate(this, CallbackUpdate);
                    }
                    needsUpdate = false;
                }
                state = LevelEditor.LevelObjectState.Default;
            }
        }

        private void InitParamWithPrefab(LevelObjectInstance brickInstance)
        {
            IABehaviour ia = obj.GetComponent<IABehaviour>();
            BlockManager bm = obj.GetComponent<BlockManager>();
            // Requires a BlockManager on obj. The server's blockList becomes this instance's list,
            // and the AI gets the server's speed while the moveSpeed field is left as it is.
            bm.BrickInst = this;
            bm.BrickInst.blockList = brickInstance.blockList;

            if (ia != null)
            {
                ia.Speed = brickInstance.moveSpeed;
            }
        }

        // Delete the level object
        public void Delete()
        {
            // Removes this instance from the unit code references before the object is destroyed.
            Settings.levelData.unitCodeManager.removeReference(this);
            if (obj != null)
            {
                // For parent id 1003, the CheckPoint id on the first child is read before
                // DestroyImmediate removes that child, then passed to
                // PlayerManager.RemoveCheckpoint.
                BlockManager bm = obj.GetComponent<BlockManager>();
                // Checkpoint remove checkpoint when deleting from server.
                int checkPointID = BrickParent_idBrickParent == 1003 ? obj.transform.GetChild(0).GetComponent<CheckPoint>().id : -1;
                if (bm)
                {
                    if (bm.next)
                        GameObject.Destroy(bm.next);
                    if (bm.nextLocked)
                        GameObject.Destroy(bm.nextLocked);
                }
                UnityEngine.Object.DestroyImmediate(obj);
                obj = null;
                if (checkPointID != -1)
                    PlayerManager.Instance.RemoveCheckpoint(checkPointID);

            }
            // The server delete is sent only for non-thumbnail instances in Default state outside
            // Adventure. An instance still waiting on create or update is marked Destroyed
            // instead, and CallbackCreate or CallbackUpdate then issues the delete.
            if (thumbnail == false && state == LevelEditor.LevelObjectState.Default && Settings.state != Settings.State.Adventure)
            {
                Api.ApiConnection.ElementDelete(this, CallbackDelete);
            }
            state = LevelEditor.LevelObjectState.Destroyed;
            Settings.levelData.objectInstance[l].Remove(this);
            levelObject.Instances.Remove(this);
        }

        private void DeleteLocal(System.Object val_dataFromServer)
        {
            // A null argument does nothing, so callers pass any non-null value. Otherwise it is
            // the same local cleanup as Delete, without server calls or checkpoint handling.
            if (val_dataFromServer == null)
            {
                return;
            }

            if (obj != null)
            {
                var bm = obj.GetComponent<BlockManager>();
                if (bm)
                {
                    if (bm.next)
                        GameObject.Destroy(bm.next);
                    if (bm.nextLocked)
                        GameObject.Destroy(bm.nextLocked);
                }
                UnityEngine.Object.DestroyImmediate(obj);
                obj = null;
            }
            levelObject.Instances.Remove(this);
            Settings.levelData.objectInstance[l].Remove(this);
        }

        private void CallbackDelete(System.Object val_dataFromServer, int errorCode = -1)
        {
            // When the delete fails, Main.Edit is called with the level's id. When an update or
            // creation was pending, the instance is loaded again through LevelManager.Load and
            // created on the server anew, with CallbackCreate handling the reply.
            if (val_dataFromServer == null)
            {
                Main.Edit(Settings.levelData.iD);
                return;
            }
            if (needsUpdate || state == LevelEditor.LevelObjectState.Created)
            {
                LevelManager.Load(this, false, true, true, false);
                Api.ApiConnection.ElementCreate(this, CallbackCreate);

                needsUpdate = false;
            }
            else
            {
                state = LevelEditor.LevelObjectState.Default;
                needsUpdate = false;
            }
        }

        public void LayerSwitch()
        {
            // Only DECO objects switch, toggling between layer 0 and layer 3, so sortingOrder
            // becomes 0 or 300. Any other value of l stays put, but the instance is still
            // re-registered and re-sorted.
            if (this.levelObject.type != BrickType.DECO)
                return;
            Settings.levelData.objectInstance[l].Remove(this);
            if (l == 0)
                l = 3;
            else if (l == 3)
                l = 0;
            ColliderLayer();
            Settings.levelData.objectInstance[l].Add(this);
            Settings.levelData.layerSorterManager.InsertSorted(this);
            List<SpriteRenderer> spriteRenderer = new List<SpriteRenderer>(obj.GetComponentsInChildren<SpriteRenderer>());
            SpriteRenderer itselfSpriteRenderer = obj.GetComponent<SpriteRenderer>();
            
            if (itselfSpriteRenderer != null)
            {
                spriteRenderer.Add(itselfSpriteRenderer);
            }

            for (int i = 0; i < spriteRenderer.Count; i++)
            {
                spriteRenderer[i].sortingOrder = l * 100;
            }
        }

        public void FeedBackCantPlace()
        {
            // This class is not a MonoBehaviour, so the flicker runs on PopupManager.instance. A
            // flicker still running is stopped first, so two never overlap.
            if (coroutine != null)
            {
                PopupManager.instance.StopCoroutine(coroutine);
            }
            coroutine = PopupManager.instance.StartCoroutine(FlickColor());
        }

        /// <summary>
        /// Collects renderers from the children plus obj itself. It drops those whose GameObject
        /// name contains lowercase "shadow", and that match is case-sensitive.
        /// </summary>
        public void GetAllChildRenderer(out List<SpriteRenderer> spriteRenderer, out List<SpriteMeshInstance> spriteMeshInstance)
        {
            spriteRenderer = new List<SpriteRenderer>(obj.GetComponentsInChildren<SpriteRenderer>());
            spriteMeshInstance = new List<SpriteMeshInstance>(obj.GetComponentsInChildren<SpriteMeshInstance>());
            SpriteRenderer itselfSpriteRenderer = obj.GetComponent<SpriteRenderer>();
            SpriteMeshInstance itselfSpriteMeshInstance = obj.GetComponent<SpriteMeshInstance>();

            if (itselfSpriteRenderer != null)
            {
                spriteRenderer.Add(itselfSpriteRenderer);
            }
            if (itselfSpriteMeshInstance != null)
            {
                spriteMeshInstance.Add(itselfSpriteMeshInstance);
            }

            // removing shadow to avoid shadow colouring
            for (int i = 0; i < spriteRenderer.Count; i++)
            {
                if (spriteRenderer[i].gameObject.name.Contains("shadow"))
                {
                    spriteRenderer.Remove(spriteRenderer[i]);
                }
            }
            for (int i = 0; i < spriteMeshInstance.Count; i++)
            {
                if (spriteMeshInstance[i].gameObject.name.Contains("shadow"))
                {
                    spriteMeshInstance.Remove(spriteMeshInstance[i]);
                }
            }
        }

        /// <summary>
        /// Skips null entries and objects named exactly "Shadow".
        /// </summary>
        public void SetRendererColor(List<SpriteRenderer> spriteRenderer, List<SpriteMeshInstance> spriteMeshInstance, Color color)
        {
            for (int i = 0; i < 2; i++)
            {
                for (int j = 0; j < spriteRenderer.Count; j++)
                {
                    if (spriteRenderer[j] != null)
                    {
                        if (spriteRenderer[j].gameObject.name.CompareTo("Shadow") != 0)
                        {
                            spriteRenderer[j].color = color;
                        }
                    }
                }

                for (int j = 0; j < spriteMeshInstance.Count; j++)
                {
                    if (spriteMeshInstance[j] != null)
                    {
                        if (spriteMeshInstance[j].gameObject.name.CompareTo("Shadow") != 0)
                        {
                            spriteMeshInstance[j].color = color;
                        }
                    }
                }
            }
        }
        private IEnumerator FlickColor()
        {
            List<SpriteRenderer> spriteRenderer;
            List<SpriteMeshInstance> spriteMeshInstance;
            GetAllChildRenderer(out spriteRenderer, out spriteMeshInstance);

            // A flicker stopped halfway can leave the sprites red. In that case they are set to
            // white for 0.05 s first, so the red flash shows again.
            bool alreadyRed = (spriteRenderer.Count > 0 && spriteRenderer[0].color == Color.red) ||
                              (spriteMeshInstance.Count > 0 && spriteMeshInstance[0].color == Color.red);

            if (alreadyRed)
            {
                SetRendererColor(spriteRenderer, spriteMeshInstance, Color.white);
                yield return new WaitForSeconds(0.05f);
            }

            SetRendererColor(spriteRenderer, spriteMeshInstance, Color.red);
            yield return new WaitForSeconds(0.05f);
            SetRendererColor(spriteRenderer, spriteMeshInstance, Color.white);
            // After the flash, the editor state is reset on LevelEditor.LevelObjectInstance, which
            // need not be this instance. Its child 0 is active only while
            // LevelEditor.ResetRendererColor runs and is left inactive afterwards.
            LevelEditor.wasBlocked = false;
            LevelEditor.LevelObjectInstance.obj.transform.GetChild(0).gameObject.SetActive(true);
            LevelEditor.ResetRendererColor();
            LevelEditor.LevelObjectInstance.obj.transform.GetChild(0).gameObject.SetActive(false);
            GridManager.Instance.GridDisplay.SetColorCubeState(true);
        }

        public void CallbackUpdate(System.Object val_dataFromServer, int errorCode = -1)
        {
            // A null reply changes nothing, so any pending flags stay set.
            if (val_dataFromServer == null)
            {
                return;
            }
            // A delete requested while the update was pending goes to the server now, unless in
            // Adventure, and the instance is then removed locally.
            if (state == LevelEditor.LevelObjectState.Destroyed)
            {
                if (Settings.state != Settings.State.Adventure)
                {
                    Api.ApiConnection.ElementDelete(this, null);
                }
                DeleteLocal(true);
                return;
            }
            else if (needsUpdate)
            {
                // Edits made during the round-trip are chained into a new update with this same
                // callback, so at most one request is in flight.
                if (Settings.state != Settings.State.Adventure)
                {
                    Api.ApiConnection.ElementUpdate(this, CallbackUpdate);
                }
                needsUpdate = false;
            }

            // Skipped when the instance was deleted above, because that branch returns.
            if (needsUpdateOriginal)
            {
                LevelEditor.CallbackUnselecting();
            }
        }

        public void UpdateLocked()
        {
            // Example: every can* flag false gives locked = true, and any single one true gives
            // false.
            locked = !(canClone || canDelete || canFlip || canMove || canProgram || canRotate || canSetLayer);
        }

        public void printDebug()
        {
            string str = "LevelObjectInstance -----\n" +
                         " id = " + idBrickInstance + "\n" +
                         " obj = " + ((obj != null) ? "not null" : "null") + "\n" +
                         " levelobject = " + ((levelObject != null) ? "not null" : "null") + "\n" +
                         " type = " + ((levelObject != null) ? "" + levelObject.type : "null");
            Debug.Log(str);
        }

        public void GetLimits(out Vector2 min, out Vector2 max)
        {
            // Converts the selection collider's world bounds into inclusive grid tile coordinates.
            // The minimum corner is expected to lie on the grid.
            BoxCollider2D boxCollider = selectionCollider.GetComponent<BoxCollider2D>();

            // When GridDisplay.IsColliderVerticalAndOdd holds for the rotation and box size, the
            // maximum corner is pushed one unit further on x and y.
            Vector3 colliderDimensionsOffset = GridDisplay.IsColliderVerticalAndOdd(obj.transform.localEulerAngles.z, boxCollider.bounds.max.x - boxCollider.bounds.min.x, boxCollider.bounds.max.y - boxCollider.bounds.min.y) ? new Vector3(1, 1, 0) : Vector3.zero;

            Vector3 maxX = boxCollider.bounds.max + colliderDimensionsOffset;

            bool finalMaxXCoor = maxX.x >= ((Component)GridManager.Instance).transform.position.x + (GridManager.GridWidth);
            bool finalMaxYCoor = maxX.y >= ((Component)GridManager.Instance).transform.position.y + (GridManager.GridHeight);

            GridTile minTile = GridManager.Instance.GridTileFromWorldPos(boxCollider.bounds.min);
            bool isTileExtendX;
            bool isTileExtendY;
            GridTile maxTile = GridManager.Instance.GridTileFromWorldPos(maxX, out isTileExtendX, out isTileExtendY);
            // When the maximum corner is off the grid, each overflowing axis is clamped to origin
            // + size − 1. For example, with a grid at 0, width 20 and maxX 23, this gives 23 − (23
            // − 0 − 20 + 1) = 19, the last column.
            if (maxTile == null)
            {
                wasOutsideGrid = true;
                maxTile = GridManager.Instance.GridTileFromWorldPos(new Vector3(
                            finalMaxXCoor ? maxX.x - ((maxX.x - ((Component)GridManager.Instance).transform.position.x - GridManager.GridWidth) + 1) : maxX.x, // Stay tile count sur the grid width.
                            finalMaxYCoor ? maxX.y - ((maxX.y - ((Component)GridManager.Instance).transform.position.y - GridManager.GridHeight) + 1) : maxX.y, // Stay tile count sur the grid height.
                            0.0f), out isTileExtendX, out isTileExtendY);
            }

            min.x = minTile.x;
            min.y = minTile.y;
            // The extend flags from the last lookup add one tile on their axis.
            max.x = isTileExtendX ? maxTile.x + 1 : maxTile.x;
            max.y = isTileExtendY ? maxTile.y + 1 : maxTile.y;
        }

        public UnityEngine.SortingLayer GetSortingLayer()
        {
            // Layer 1 maps to "GhostObjects" and layer 3 to "Foreground". Any other layer uses the
            // LevelObject's sorting layer, or "Default" when there is no LevelObject.
            switch (l)
            {
                case 1:
                    return System.Array.Find(SortingLayer.layers, x => x.name == "GhostObjects");
                case 3:
                    return System.Array.Find(SortingLayer.layers, x => x.name == "Foreground");
                default:
                    if (levelObject != null)
                        return levelObject.sortingLayer;
                    else
                        return System.Array.Find(SortingLayer.layers, x => x.name == "Default");
            }
        }
    }
}
