/*
 * Groups the direct children of this object so they can be switched on and off together. Enable
 * activates each child and then runs its IInitializable, if it has one, while Disable only
 * deactivates.
 */
using System.Collections.Generic;
using UnityEngine;

public class ManagerEnabler : MonoBehaviour
{
    private List<GameObjectToEnable> gameObjectToEnable;

    void Awake()
    {
        // Built once in Awake from the direct children only, so grandchildren and children added
        // later are not included, and Enable or Disable called before Awake find no list.
        this.gameObjectToEnable = new List<GameObjectToEnable>();

        foreach (Transform child in this.transform)
        {
            this.gameObjectToEnable.Add(new GameObjectToEnable(child.gameObject, child.GetComponent<Interfaces.IInitializable>()));
        }
    }

    public void Enable()
    {
        int l = this.gameObjectToEnable.Count;
        for (int i = 0; i < l; i++)
            this.gameObjectToEnable[i].Enable();
    }

    public void Disable()
    {
        int l = this.gameObjectToEnable.Count;
        for (int i = 0; i < l; i++)
            this.gameObjectToEnable[i].Disable();
    }

    public class GameObjectToEnable
    {
        public GameObject gameObject;
        public Interfaces.IInitializable initializable;

        public GameObjectToEnable(GameObject val_gameObject, Interfaces.IInitializable val_initializable)
        {
            this.gameObject = val_gameObject;
            this.initializable = val_initializable;
        }

        public void Enable()
        {
            // The child is activated before Initialize, so it is already active when its
            // initialization runs.
            this.gameObject.SetActive(true);
            if(this.initializable != null)
                this.initializable.Initialize();
        }

        public void Disable()
        {
            this.gameObject.SetActive(false);
        }
    }
}
