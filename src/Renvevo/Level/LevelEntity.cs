/*
 * Ties a scene object to its LevelObjectInstance and removes it by recording the removal in
 * LevelEditor.Memory and calling LevelManager.Delete.
 */
using UnityEngine;
using MoreMountains.CorgiEngine;
using Interfaces;

namespace Renvevo.Level
{    
    public class LevelEntity : MonoBehaviour, ILevelEntity
    {
        public LevelObjectInstance LevelObjectInstance
        {
            get;
            set;
        }

        public void Enable()
        {
        }

        public void Delete(bool fromFill = false)
        {
            // LOGIC bricks are kept unless the delete comes from a fill.
            if (!fromFill)
                if (LevelObjectInstance.levelObject.type == BrickType.LOGIC)
                    return;

            LevelEditor.Memory.Memorize(LevelObjectInstance, LevelObjectInstance.l, LevelEditor.Memory.MemoryType.remove);
            LevelManager.Delete(LevelObjectInstance);
        }

        public void GoToEdit()
        {

        }

        public void GoToPlay()
        {

        }
    }
}
