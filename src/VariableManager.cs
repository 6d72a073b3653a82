/*
 * Holds the player's variables for a level and saves them as JSON through the API. Ids come from a
 * static counter that each new Variable takes and advances; loading resets it and then moves it
 * past the highest loaded id so new variables do not reuse an id.
 */
using System.Collections.Generic;
using UnityEngine;

using Renvevo.Api;





//Classe permettant de garder en mémoire toutes les variables crées par l'utilisateur
[System.Serializable]
public class Variable
{
    public int idVariable;
	public string name;
	public int value;


	[System.NonSerialized]
	[Newtonsoft.Json.JsonIgnore]
	public Block bloc;

    public static int instanceCount = 0;//Utilisé pour définir l'id des variables (remis a zero à chaque démarrage du niveau)

    public Variable()
    {
        //Difficile de faire la même chose en json alors une methode a été crée
        idVariable = instanceCount;
        instanceCount++;

        reset();
    }

	public void reset()
	{
		value = 0;
	}

    public Variable loadFromJson(I2.Loc.SimpleJSON.JSONNode json)
    {
        // Overwrites the id taken from the counter in the constructor.
        idVariable = json["idVariable"].AsInt;
        value = json["value"].AsInt;
        name = json["name"];
        return this;
    }

}




public class VariableManager
{
	private List<Variable> variableList = new List<Variable>();//Contient la list des variables crée par le joueur

	//singleton
	private static VariableManager _Instance;
	/// <summary>
	/// Created lazily on first access and then shared.
	/// </summary>
	public static VariableManager Instance
	{
		get
		{
			if (_Instance == null)
			{
				_Instance = new VariableManager();
			}
			return _Instance;
		}
		private set
		{
			_Instance = value;
		}

	}
    public void LoadLevelVariables()
    {
        Variable.instanceCount = 0;
        variableList.Clear();
        string levelVariables = Settings.levelData.levelVariables;
        if (levelVariables == null || levelVariables == "null") return;
		try
		{
            // Strips surrounding quotes so a JSON array stored as a quoted string still parses.
            levelVariables = levelVariables.Trim('"');
            I2.Loc.SimpleJSON.JSONNode jsonData = I2.Loc.SimpleJSON.JSON.Parse(levelVariables);

            if (jsonData == null) return;
           
            I2.Loc.SimpleJSON.JSONArray vars = jsonData.AsArray;
			for (int i = 0; i < vars.Count; i++)
            {

				variableList.Add(new Variable().loadFromJson(vars[i]));
            }
		}
		catch (System.Exception e)
		{
			// On error the level id, raw data and exception are logged and loading stops.
			string msg = "Error while loading variables of level " + Settings.levelData.iD;
			msg += "\n data = " + levelVariables;
			msg += "\n error = " + e.ToString();
			Debug.LogError(msg);
			return;
		}

		//Determine count instance
		foreach(Variable v in variableList)
        {
            // Example: loaded ids 0 and 3 leave the counter at 2 after two constructions; the loop
            // raises it to 4.
            if (Variable.instanceCount <= v.idVariable) Variable.instanceCount = v.idVariable + 1;
        }
    }

	private void SaveLevelVariables()
	{
		// Serializes the whole list, so each save replaces the level's stored variables.
		string jsonVars = Newtonsoft.Json.JsonConvert.SerializeObject(variableList);
		ApiConnection.LevelUpdateVariables(Settings.levelData.iD, jsonVars);
	}

	//Ajout d'une variable
	public void AddVariable(Block bloc)
	{
		Variable var = new Variable();
		var.value = 0;
		var.bloc = bloc;
		// The block's CustomId links it to this variable for later removal by id.
		var.bloc.CustomId = var.idVariable;


		// Not saved here; the save happens once the name is set.
		variableList.Add(var);
	}
	

	public bool isNameAvailable(string name)
	{
        if (name == null || name == string.Empty) return false;
		//Pas le meme nom de variable dans la meme liste
		return variableList.Find(x => x.name == name) == null;
	}


	//Quand l'utilisateur valide le nom d'une variable, on met a jour
	public void actualizeLastVariableName(string name)
	{

		int nbrVar = variableList.Count;
		if (nbrVar == 0)
		{
			Debug.LogWarning("No variables registered");
			return;
		}
		// Assumes the variable being named is the last one added.
		Variable lastVariable = variableList[nbrVar - 1];
		lastVariable.name = name;
        SaveLevelVariables();
	}

	public void RemoveVariable(int id)
	{
		for (int i = 0; i < variableList.Count; i++)
		{
			if (variableList[i].idVariable == id)
			{
				variableList.RemoveAt(i);
				break;
			}
		}
		// Saves even when no variable had the id.
		SaveLevelVariables();
	}

	public void ResetAllVariables()
	{
		for (int i = 0, n = variableList.Count; i < n; i++)
		{
			variableList[i].reset();
		}
	}



	public Variable variableOfId(int id)
	{
		return variableList.Find(x => x.idVariable == id);
	}
	/// <summary>
	/// Returns the live list, so callers' changes affect the manager.
	/// </summary>
	public List<Variable> variables() { return variableList; }

    public void PrintDebugList()
    {
        string msg = "List of variable for level of id = " + Settings.levelData.iD;
        foreach (Variable v in variableList)
        {
            msg += "\n---";
            msg += "\nVar [" + v.name + "]";
            msg += "\n id = " + v.idVariable;
            msg += "\n value = " + v.value;
        }
        Debug.Log(msg);
    }

}
