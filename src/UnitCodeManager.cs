/*
 * Keeps, per referencable level object instance, the script blocks tied to it, indexed by instance
 * id in both a list and a lookup dictionary. Add and remove keep the two in step; the block
 * methods work on the list.
 */
using System.Collections.Generic;
using UnityEngine;

using Renvevo.Level;
using sUnitReference = UnitReferenceStruct;

/*
	Explanation:
	- for script managment, we want a way to know what object has its blocks affected in the script panel
*/
public class UnitCodeManager
{
	private List<sUnitReference> references;
	/// <summary>
	/// Mirrors references by idBrickInstance so getReferenceOfId avoids a linear search.
	/// </summary>
	private Dictionary<int, LevelObjectInstance> cacheSUnitInstances = new Dictionary<int, LevelObjectInstance>();

	public UnitCodeManager()
	{
		references = new List<sUnitReference>();
	}

	public bool addNewReference(LevelObjectInstance levelObjectInstance)
	{
		// Rejecting duplicates here keeps the dictionary Add below from meeting an existing key.
		if (!levelObjectInstance.IsReferencableAsUnit())
			return false;

		if (referenceExist(levelObjectInstance))
			return false;

		var reference = new sUnitReference()
		{
			instance = levelObjectInstance, 
			blocs = new List<GameObject>()
		};

		this.references.Add(reference);
		this.cacheSUnitInstances.Add(reference.instance.idBrickInstance, reference.instance);
		return true;
	}
	//Va supprimer la liste de blocs associé a l'instance dans la liste references
	public void removeReference(LevelObjectInstance levelObjectInstance)
	{
		for (int i = 0; i < this.references.Count; i++)
		{
			if (this.references[i].instance.idBrickInstance == levelObjectInstance.idBrickInstance)
			{

				foreach (var bloc in this.references[i].blocs) // delete old blocs
				{
					// Destroys the scene objects, not only the list entries, before dropping the
					// reference and its cache entry.
					Object.Destroy(bloc);
				}
				this.references[i].blocs.Clear();

				this.cacheSUnitInstances.Remove(references[i].instance.idBrickInstance);
				this.references.RemoveAt(i);
				break;
			}
		}
	}

	//Va cacher ou montrer selon l'unit passé en paramètre
	public void hideBlocsOfReference(LevelObjectInstance toHide)
	{
		for (int i = 0, n = this.references.Count; i < n; i++)
		{
			// Blocks of toHide are deactivated and blocks of every other reference activated.
			bool state = this.references[i].instance.idBrickInstance != toHide.idBrickInstance;
			for (int x = 0; x < this.references[i].blocs.Count; x++)
			{
				if (this.references[i].blocs[x] != null)
				{
					this.references[i].blocs[x].SetActive(state);
				}
				else
				{
					// Destroyed blocks compare equal to null and are pruned; x-- rechecks the
					// index that the removal shifted.
					this.references[i].blocs.RemoveAt(x--);
				}
			}
		}
	}

	//Ajoute le bloc a la liste de l'instance donné
	public void addBlocToReference(GameObject unitBloc, int lvlObjInstID)
	{
		// Does nothing when no reference has this instance id.
		for (int i = 0; i < this.references.Count; i++)
		{
			if (this.references[i].instance.idBrickInstance == lvlObjInstID)
			{
				this.references[i].blocs.Add(unitBloc);
				break;
			}
		}
	}

	public void removeBlocToReference(GameObject blocToDelete, int lvlObjInstID)
	{
		for (int i = 0; i < this.references.Count; i++)
		{
			if (this.references[i].instance.idBrickInstance == lvlObjInstID)
			{
				for (int x = 0; x < this.references[i].blocs.Count; x++)
				{
					if (blocToDelete == this.references[i].blocs[x])
					{
						this.references[i].blocs.RemoveAt(x);
					}
				}
			}
		}
	}

    public LevelObjectInstance getReferenceOfId(int lvlObjInstID)
    {
        LevelObjectInstance lvlObj;
        // Returns the default value when the id is not registered.
        this.cacheSUnitInstances.TryGetValue(lvlObjInstID, out lvlObj);
        return lvlObj;
    }

	private bool referenceExist(LevelObjectInstance toCheck)
	{
		for (int i = 0; i < this.references.Count; i++)
		{
			if (this.references[i].instance.idBrickInstance == toCheck.idBrickInstance)
			{
				return true;
			}
		}
		return false;
	}
}
