/*
 * Gives each scene object two BoxCollider2D components, one for editing and one trigger for play,
 * and drives them through a small state machine. Its Edit and Play states turn their own collider
 * on in Initialize and off in Exit. Awake adds the colliders, builds the machine in its None state
 * and registers the object in the static Instances list. Start then switches to Edit or Play from
 * MainManager.StateCur. The static helpers walk Instances to switch, re-enable or delete every
 * registered object. LoadAll ignores its data and deletes every instance, and SaveAll returns an
 * empty list.
 */
using System.Collections.Generic;
using UnityEngine;
using Interfaces;

namespace Renvevo.Level
{
    public class LevelObjectRefactor : MonoBehaviour, ILevelEntity
    {
        /// <summary>
        /// Starts in None, which overrides nothing, so both colliders stay off until Start picks a
        /// state.
        /// </summary>
        LevelObjectStateMachine sm;        

        public List<BlockInstance> BlockInstance
        {
            get;
            private set;
        }

        public BoxCollider2D BoxCollider2DEdit
        {
            get;
            private set;
        }

        public BoxCollider2D BoxCollider2DPlay
        {
            get;
            private set;
        }

        /// <summary>
        /// Static registry of live objects: added in Initialize, removed in Delete.
        /// </summary>
        static public List<LevelObjectRefactor>                Instances { get; private set; }

        static LevelObjectRefactor()
        {
            Instances = new List<LevelObjectRefactor>();
        }
        
        void Awake()
        {
            Initialize();
        }
        void Start()
        {
            InitializeLast();
        }
        void Initialize()
        {
            // Both colliders start disabled so that only the active state enables one; only the
            // play collider is a trigger, so the edit collider stays solid.
            BoxCollider2DPlay = gameObject.AddComponent<BoxCollider2D>();
            BoxCollider2DEdit = gameObject.AddComponent<BoxCollider2D>();
            BoxCollider2DPlay.enabled = false;
            BoxCollider2DEdit.enabled = false;
            BoxCollider2DPlay.isTrigger = true;

            sm = new LevelObjectStateMachine(this);            
            Instances.Add(this);
        }
        void InitializeLast()
        {
            // Runs from Start, after Awake has created sm and both colliders, so the chosen
            // state's Initialize has a collider to enable.
            if (MainManager.StateCur == MainManager.State.Edit)
            {
                sm.Switch(sm.edit);
            }
            else
            {
                sm.Switch(sm.play);
            }
        }
        public void EditInitialize()
        {
            BoxCollider2DEdit.enabled = true;
        }
        public void EditExit()
        {
            BoxCollider2DEdit.enabled = false;
        }
        public void PlayInitialize()
        {
            BoxCollider2DPlay.enabled = true;
        }
        public void PlayExit()
        {
            BoxCollider2DPlay.enabled = false;
        }
        
        public static void DeleteAll()
        {
            // Walks backwards because Delete removes the object from Instances; a forward loop
            // over three items would skip every second one as the list shifts.
            for (int i= Instances.Count-1; i >= 0; i--)
            {
                Instances[i].Delete();
            }
        }
        public static void ReInitializeAll()
        {
            for (int i = 0; i < Instances.Count; i++)
            {
                Instances[i].Enable();
            }
        }
        public static void LoadAll(List<Data> val_data)
        {
            // val_data is not read; loading only clears the existing instances.
            DeleteAll();
        }
        public static List<Data> SaveAll()
        {
            List<Data> obstacles = new List<Data>();
            return obstacles;
        }
        public static void GoToEditAll()
        {
            // Every instance gets Enable before any of them switches to Edit.
            ReInitializeAll();
            for (int i=0; i < Instances.Count; i++)
            {
                Instances[i].GoToEdit();
            }
        }
        public static void GoToPlayAll()
        {
            for (int i = 0; i < Instances.Count; i++)
            {
                Instances[i].GoToPlay();
            }
        }

        public void Delete(bool fromFill = false)
        {
            Instances.Remove(this);
            // Unity's overloaded != treats an already destroyed object as null, so Destroy is
            // skipped then, while the list removal happens either way.
            if (this != null)
            {
                Destroy(gameObject);
            }
        }
        public void Enable()
        {            
        }        
        
        public void GoToEdit()
        {
            sm.Switch(sm.edit);
        }
        public void GoToPlay()
        {
            sm.Switch(sm.play);
        }

        public class Data
        {
            public static Data LoadFromJSON(string val_json)
            {
                // Wraps JsonUtility.FromJson, which sets only serializable public fields of Data.
                return JsonUtility.FromJson<Data>(val_json);
            }
        }

        public class LevelObjectStateMachine : StateMachine
        {
            public None none;
            public Edit edit;
            public Play play;

            public LevelObjectStateMachine(LevelObjectRefactor val_owner)
            {
                none = new None(val_owner);
                edit = new Edit(val_owner);
                play = new Play(val_owner);
                // None has no Initialize or Exit overrides, so leaving it changes no collider.
                StateCur = none;
            }

            public class None : State
            {
                public None(LevelObjectRefactor val_owner)
                {
                    Owner = val_owner;
                }
                public LevelObjectRefactor Owner { get; private set; }
            }

            public class Edit : State
            {
                public Edit(LevelObjectRefactor val_owner)
                {
                    Owner = val_owner;
                }
                public LevelObjectRefactor Owner { get; private set; }

                public override void Initialize()
                {
                    // Entering Edit enables the edit collider; Exit turns it off again when the
                    // state is left.
                    Owner.EditInitialize();
                }

                public override void Exit()
                {
                    Owner.EditExit();
                }
            }
            
            public class Play : State
            {
                public Play(LevelObjectRefactor val_owner)
                {
                    Owner = val_owner;
                }
                public LevelObjectRefactor Owner { get; private set; }

                public override void Initialize()
                {
                    // Entering Play enables the trigger collider, and Exit disables it.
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
