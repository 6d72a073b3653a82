/*
 * Builds a pipe whose shape is a list of Points, stored relative to its transform and drawn by a
 * Ferr2D path and terrain. The pipe also gets two PolygonCollider2D outlines, one for editing and
 * one for play. Awake adds the colliders, builds a state machine in its None state and registers
 * the pipe in Instances; Start switches to Edit or Play from LevelManager.State. Enable copies
 * Points into the path and rebuilds both outlines, so PointAdd, PointRemove and Load all end with
 * it. Save and Delete contact the server through Api.ApiConnection outside Adventure mode, and the
 * callbacks use ID, needsUpdate and state to handle late replies. The static LoadAll and
 * SaveAllData convert the pipes to and from Data.
 */
using System.Collections.Generic;
using UnityEngine;
using MoreMountains.CorgiEngine;
using Interfaces;
using Renvevo.Utilities;

namespace Renvevo.Level
{
    public class LevelPipe : MonoBehaviour, ILevelEntity
    {
        LevelPipeStateMachine sm;
        LevelEditor.LevelObjectState state;

        /// <summary>
        /// When set, the next create or update reply sends an ElementUpdate and clears it.
        /// </summary>
        bool needsUpdate;
        /// <summary>
        /// 0 means the pipe has no ID yet; Save assigns one locally, and a create reply with a
        /// non-zero iD replaces it.
        /// </summary>
        public int ID { get; private set; }
        public int Skin { get; set; }               
        /// <summary>
        /// Offsets from transform.position, not world positions; the same list is given to the
        /// Ferr2D path in Enable.
        /// </summary>
        public List<Vector2> Points { get; private set; }

        public Ferr2D_Path Ferr2D_Path { get; private set; }
        public Ferr2DT_PathTerrain Ferr2DT_PathTerrain { get; private set; }

        public PolygonCollider2D PolygonCollider2DPlay { get; private set; }
        public PolygonCollider2D PolygonCollider2DEdit { get; private set; }

        static public List<LevelPipe>       Instances { get; private set; }

        static LevelPipe()
        {
            Instances = new List<LevelPipe>();
        }

        /// <summary>
        /// Serializable so that JsonUtility reads its public fields; positions are stored as
        /// Point2f, not Vector2.
        /// </summary>
        [System.Serializable]
        public class Data
        {
            public int iD;
            public int skin;                                
            public Point2f pos;
            public List<Point2f> points;

            public Data()
            {
            }

            public static Data LoadFromJSON(string val_json)
            {
                return JsonUtility.FromJson<Data>(val_json);                
            }
        }
        
        void Awake()
        {
            Initialize();
        }
        void Start()
        {
            InitiliazeLate();
        }
        void Initialize()
        {
            // Keeps a list that is already there and otherwise starts an empty one, so PointAdd
            // and Enable always have a list.
            if (Points == null)
            {
                Points = new List<Vector2>();
            }

            Ferr2D_Path = this.gameObject.GetComponent<Ferr2D_Path>();
            Ferr2DT_PathTerrain = this.gameObject.GetComponent<Ferr2DT_PathTerrain>();

            // Both outlines start disabled; the state machine enables the one that matches the
            // mode.
            PolygonCollider2DPlay = gameObject.AddComponent<PolygonCollider2D>();
            PolygonCollider2DEdit = gameObject.AddComponent<PolygonCollider2D>();
            PolygonCollider2DPlay.enabled = false;
            PolygonCollider2DEdit.enabled = false;

            sm = new LevelPipeStateMachine(this);            
            Instances.Add(this);

            state = LevelEditor.LevelObjectState.Default;
            needsUpdate = false;
        }
        void InitiliazeLate()
        {
            // Initial mode comes from LevelManager.State, read in Start after Awake has built sm.
            if (LevelManager.State == LevelManager.LevelState.Edit)
            {
                sm.Switch(sm.edit);
            }
            else
            {
                sm.Switch(sm.play);
            }
        }
        void EditInitialize()
        {
            PolygonCollider2DEdit.enabled = true;
        }
        void EditExit()
        {
            PolygonCollider2DEdit.enabled = false;
        }
        void PlayInitialize()
        {
            PolygonCollider2DPlay.enabled = true;
        }
        void PlayExit()
        {
            PolygonCollider2DPlay.enabled = false;
        }
        public static void DeleteAll()
        {
            // Backwards, because Delete ends in DeleteLocal, which removes the pipe from
            // Instances.
            for (int i = Instances.Count-1; i >= 0; i--)
            {
                Instances[i].Delete();
            }
        }
        public static void DeleteLocalAll()
        {
            for (int i = Instances.Count - 1; i >= 0; i--)
            {
                Instances[i].DeleteLocal();
            }
        }
        public static void ReInitializeAll()
        {
            for (int i = 0; i < Instances.Count; i++)
            {
                Instances[i].Enable();
            }
        }
        public static void GoToEditAll()
        {
            ReInitializeAll();
            for (int i = 0; i < Instances.Count; i++)
            {
                Instances[i].GoToEdit();
            }
        }
        public static void PlayStateAll()
        {
            for (int i = 0; i < Instances.Count; i++)
            {
                Instances[i].GoToPlay();
            }
        }        
        public static void LoadAll(List<Data> val_data)
        {
            // Returns without loading when any pipe is already registered, so a load never mixes
            // with pipes that are already there.
            if (Instances.Count > 0)
            {
                return;
            }
            DeleteLocalAll();
            
            for (int i = 0; i < val_data.Count; i++)
            {
                // Prefab is chosen by skin, so skin 2 loads "Ferr2D/Pipe2"; Instantiate runs the
                // new pipe's Awake, which registers it, before Load fills it.
                LevelPipe pipe = Instantiate(Resources.Load<GameObject>("Ferr2D/Pipe" + val_data[i].skin), Point2f.PointToVector(val_data[i].pos), Quaternion.identity).GetComponent<LevelPipe>();
                pipe.Load(val_data[i]);
            }
        }
        public static List<Data> SaveAllData()
        {
            List<Data> pipes = new List<Data>();
            for (int i = 0; i < Instances.Count; i++)
            {
                pipes.Add(Instances[i].SaveData());
            }
            return pipes;
        }

        public void PointAdd(Vector2 val_point)
        {
            // Stored relative to the pipe: with the pipe at (5,2), a point clicked at (7,3) is
            // kept as (2,1).
            Points.Add(new Vector3(val_point.x, val_point.y) - transform.position);
            Enable();
        }
        /// <summary>
        /// Preview edits go through the Ferr2D path, which Enable shares with Points, so they change
        /// Points too; only the colliders wait for the next Enable.
        /// </summary>
        public void PreviewPointAdd(Vector2 val_point)
        {
            Ferr2D_Path.Add(new Vector3(val_point.x, val_point.y) - transform.position);
            Ferr2D_Path.ReCenter();
        }
        public void PreviewPointMove(int val_index, Vector2 val_point)
        {
            // val_index must be a valid index into pathVerts, or the assignment throws.
            Ferr2D_Path.pathVerts[val_index] = new Vector3(val_point.x, val_point.y) - transform.position;
            Ferr2D_Path.ReCenter();
        }
        public void PreviewPointRemove(int val_index)
        {
            Ferr2D_Path.pathVerts.RemoveAt(val_index);
            Ferr2D_Path.ReCenter();
        }
        public void PointRemove(int val_index)
        {
            Points.RemoveAt(val_index);
            Enable();
        }
        public void Enable()
        {
            Ferr2D_Path.pathVerts = Points;
            Ferr2D_Path.ReCenter();

            // The play and edit outlines come from the terrain edge with different parameter
            // pairs, so the two colliders get different shapes.
            List<Vector2> pointsPlay = Ferr2DT_PathTerrain.GetEdgeCollider2DPoints(new Vector2(0.8f, 0.5f));
            List<Vector2> pointsEdit = Ferr2DT_PathTerrain.GetEdgeCollider2DPoints(new Vector2(0.9f, 0.67f));

            PolygonCollider2DPlay.pathCount = pointsPlay.Count;
            PolygonCollider2DEdit.pathCount = pointsEdit.Count;

            // Each outline's point array is set from the terrain edge that was just rebuilt.
            PolygonCollider2DPlay.points = pointsPlay.ToArray();
            PolygonCollider2DEdit.points = pointsEdit.ToArray();
        }

        public void GoToEdit()
        {
            sm.Switch(sm.edit);            
        }   
        
        public void GoToPlay()
        {
            sm.Switch(sm.play);
        }

        public void Delete(bool fromFill = false)
        {
            // Server delete is sent only for a pipe that has an ID and outside Adventure mode; the
            // local removal always happens.
            if (ID != 0 && Settings.state != Settings.State.Adventure)
            {
                Api.ApiConnection.ElementDelete(this, CallbackDelete);
            }

            DeleteLocal();
        }

        public void DeleteLocal()
        {
            Instances.Remove(this);
            // Unity's != also treats a destroyed pipe as null, so Destroy is not called twice.
            if (this != null)
            {
                Destroy(gameObject);
            }
        }

        public void Save()
        {
            // An ID is assigned only once; later saves keep it.
            if (ID == 0)
            {
                ID = LevelManager.NewElementID;
            }

            if (Settings.state != Settings.State.Adventure)
            {
                Renvevo.Api.ApiConnection.ElementCreate(this, CallbackCreate);
            }
        }

        public Data SaveData()
        {
            Data pipeData = new Data
            {
                iD = ID,
                skin = Skin,
                pos = new Point2f(transform.position.x, transform.position.y)
            };

            // Points are saved as the offsets they are, so Load restores the shape by setting the
            // same position and points.
            pipeData.points = Utilities.Point2f.VectorToPoint(Points);

            return pipeData;
        }

        public void Load(Data val_data)
        {
            ID = val_data.iD;
            Skin = val_data.skin;
            // Replaces Points with a new list, and Enable then hands that list to the path and
            // rebuilds the colliders.
            Points = Point2f.PointToVector(val_data.points);
            transform.position = Point2f.PointToVector(val_data.pos);
            Enable();
        }

        void CallbackCreate(object val_object, int errorCode = -1)
        {
            //If delete prior to Http
            if (state == LevelEditor.LevelObjectState.Destroyed)
            {
                Api.ApiConnection.ElementDelete(this, null);
                DeleteLocal();
                return;
            }

            // A null reply (the create failed) drops the local copy.
            if (val_object == null)
            {
                DeleteLocal();
                return;
            }
            // A reply that is not a Data object makes this cast throw.
            Data data = (Data)val_object;
            // A reply with iD 0 changes nothing here: ID, needsUpdate and state all stay as they
            // were.
            if (data.iD == 0)
            {
                return;
            }

            ID = data.iD;

            // A pipe removed locally while the create was pending keeps the server ID but sends no
            // update.
            if (!Instances.Contains(this))
            {
                return;
            }

            // Edits made while the create was pending are sent now, in a single update.
            if(needsUpdate)
            {
                Api.ApiConnection.ElementUpdate(this, CallbackUpdate);
                needsUpdate = false;
            }

            state = LevelEditor.LevelObjectState.Default;           
        }

        void CallbackDelete(object val_dataFromServer, int errorCode = -1)
        {
            // A null reply leaves state and needsUpdate unchanged.
            if (val_dataFromServer == null)
            {
                return;
            }

            // If the pipe was changed, or is still marked Created, when the delete reply comes, a
            // copy is built from this pipe's data and created on the server. The copy keeps this
            // pipe's ID until its own create reply replaces it.
            if (needsUpdate || state == LevelEditor.LevelObjectState.Created)
            {
                Data pipeData = SaveData();
                LevelPipe pipe = Instantiate(Resources.Load<GameObject>("Ferr2D/Pipe" + pipeData.skin), Point2f.PointToVector(pipeData.pos), Quaternion.identity).GetComponent<LevelPipe>();
                pipe.Load(pipeData);

                Api.ApiConnection.ElementCreate(pipe, pipe.CallbackCreate);
                needsUpdate = false;
                return;
            }

            state = LevelEditor.LevelObjectState.Default;
            needsUpdate = false;
        }  
        
        public void CallbackUpdate(object val_dataFromServer, int errorCode = -1)
        {
            if (val_dataFromServer == null)
            {
                return;
            }

            // A Destroyed state found after the update reply sends the server delete and then
            // removes the pipe locally.
            if (state == LevelEditor.LevelObjectState.Destroyed)
            {
                Api.ApiConnection.ElementDelete(this, null);
                DeleteLocal();
                return;
            }

            // Edits made while this update was pending are sent as one more update, which chains
            // back to this callback.
            if (needsUpdate)
            {                
                Api.ApiConnection.ElementUpdate(this, CallbackUpdate);
                needsUpdate = false;
            }
        }

        public class LevelPipeStateMachine : StateMachine
        {
            public None none;
            public Edit edit;
            public Play play;

            public LevelPipeStateMachine(LevelPipe val_owner)
            {
                // Starts in None, which has no overrides, so the first Switch from Start changes
                // no collider on the way out.
                none = new None(val_owner);
                edit = new Edit(val_owner);
                play = new Play(val_owner);
                StateCur = none;
            }

            public class None : State
            {
                public None(LevelPipe val_owner)
                {
                    Owner = val_owner;
                }
                public LevelPipe Owner { get; private set; }                
            }
            public class Edit : State
            {
                public Edit(LevelPipe val_owner)
                {
                    Owner = val_owner;                    
                }
                public LevelPipe Owner { get; private set; }

                public override void Initialize()
                {
                    // Entering Edit enables the edit outline; Exit disables it.
                    Owner.EditInitialize();
                }
                
                public override void Exit()
                {
                    Owner.EditExit();                    
                }
            }
            public class Play : State
            {
                public Play(LevelPipe val_owner)
                {
                    Owner = val_owner;
                }
                public LevelPipe Owner { get; private set; }

                public override void Initialize()
                {
                    // Entering Play enables the play outline; Exit disables it.
                    Owner.PlayInitialize();
                }
                public override void Exit()
                {
                    Owner.PlayExit();
                }
            }
        }
    }
}
