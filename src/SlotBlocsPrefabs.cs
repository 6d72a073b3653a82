using System.Collections.Generic;
using static Renvevo.Level.LevelEditor;
using UnityEngine;
using UnityEngine.EventSystems;

public class SlotBlocsPrefabs : MonoBehaviour, IDropHandler, IPointerEnterHandler, IPointerExitHandler
{
    public Transform parentFonction;
    public GameObject DescButtonPrefab;
    Transform trashIcon;
    Transform dropZoneText;
    bool deleteMode;
    void Awake()
    {
        dropZoneText = transform.GetChild(0);
        trashIcon = transform.GetChild(1);
    }

    #region FPref
    /// <summary>
    /// Turns a dropped chain into a new custom function block in the dock, registers it, and
    /// reports an analytics event.
    /// </summary>
    public void CreateBlocFonction(Transform firstbloc = null)
    {
        //instancier le préfab du bloc function
        GameObject bloc = Instantiate(ContentFonction.prefabFonctionPrefab);
        Block BlocScrp = bloc.GetComponent<Block>();
        DragHandler BlocDrag = bloc.GetComponent<DragHandler>();
        PrefabHelp bloc_prefabHelp = bloc.GetComponentInChildren<PrefabHelp>();
        Transform BlocInfo = bloc.transform.Find("BG").transform.Find("Info");

        //initialiser le type de bloc sur function et mettre le bon nom
        BlocScrp.fName = BlockName.CustomFonction;
        bloc.name = "f_" + BlockName.CustomFonction;

        bloc.transform.SetParent(parentFonction);
        bloc.transform.SetAsFirstSibling();
        bloc.transform.localScale = new Vector3(1.1f, 1.1f, 1);

        //verrouiller le bas de bloc fonction
        BlocScrp.Next.GetComponent<Slot>().IsLocked = true;

        //trouver les textes des blocs fonctions
        BlocInfo.Find("Text").gameObject.SetActive(false);
        BlocInfo.Find("InputField").gameObject.SetActive(true);

        //creer un objet BlocsPrefabs
        //creer la liste de bloc du BlocsPrefabs
        //mettre le premier bloc, le type fonction, comme base du caddie d'instances
        BlocsPrefabs newPrefab = CreateBlocPrefab(firstbloc, BlocScrp);

        //on recupere l'instance du BlocsPrefabs
        //creation des instances de bloc
        BlockInstance.InstantiateList(newPrefab.blockList, bloc_prefabHelp.transform, bloc_prefabHelp.transform);

        //on attribue le prefab aux blocs dans le preview du dock
        //on ne peut drag qu'un element apres celui mis comme first, tous les autres sont bind

        BlocDrag.disableDragHandlerInChildren();
        //on empeche d'interagir avec le contenu des blocs du dock, seul le premier bloc du prefab peut etre drag dans la zone de code
        bloc_prefabHelp.disablePrefabContent();

        //nouveau preview pour le dock
        ContentFonction.InfoPrefab prefabUI;
        prefabUI.gameObject = bloc;
        prefabUI.prefab = newPrefab;
        ContentFonction.instance.prefabs.Add(prefabUI);

        //save dans l'objet
        newPrefab.Create();
        BlockPrefabsManager.Instance.BlockPrefabsList.Add(newPrefab);
        GuiEditManager.Instance.updateCodeLayout(null);

        //set the analytics event
        Dictionary<string, object> dict = new Dictionary<string, object>();
        dict["name"] = BlockName.CustomFonction.ToString();

        AnalyticsCustom.sendEvent(
            "Code",
            "CodePrefabCreated",
            string.Empty,
            -1,
            dict);

    }

    /// <summary>
    /// Reads the chain starting at firstbloc into a flat instance list and stores it as JSON;
    /// firstbloc must not be null.
    /// </summary>
    BlocsPrefabs CreateBlocPrefab(Transform firstbloc, Block blockModel)
    {
        BlocsPrefabs newPrefab = new BlocsPrefabs();

        //on crée une liste d'instances de blocs
        List<BlockInstance> blockInstanceList = new List<BlockInstance>();
        //on va chercher l'instance du manager des blocs du code qu'on a drop
        BlockManager blockManagerToForgetIn = LevelObjectInstance.obj.GetComponent<BlockManager>();
        //on crée un game object vide dans lequel on va remettre le premier bloc, avant de l'y oublier
        GameObject emptyParentForForget = new GameObject();
        // Reparenting under a fresh empty object makes ReadBlockInstance see only this chain, not
        // siblings in the code area.
        firstbloc.transform.SetParent(emptyParentForForget.transform);
        //on oublie ce bloc en l'ajoutant à la liste d'instances de blocs
        //dans un second temps, on a oublié tous les blocs toujours rattachés à ce premier
        blockManagerToForgetIn.ReadBlockInstance(emptyParentForForget.transform, -1, blockInstanceList, false, false);
        //on a la liste d'instances de blocs normalement entière
        //on détruit l'objet vide qui ne servait plus
        Destroy(emptyParentForForget);

        newPrefab.name = BlockName.CustomFonction.ToString();
        newPrefab.model = blockModel;
        newPrefab.blockList = blockInstanceList;
        newPrefab.nbBlocs = blockInstanceList.Count;
        // Serialised after blockList is final, so jsonString and nbBlocs always describe the same
        // list.
        newPrefab.jsonString = Newtonsoft.Json.JsonConvert.SerializeObject(newPrefab.blockList);

        return newPrefab;
    }

    /// <summary>
    /// Switches the drop zone to delete mode; dropping an existing function here removes it instead
    /// of creating one.
    /// </summary>
    public void showPrefabTrash()
    {
        deleteMode = true;
        trashIcon.gameObject.SetActive(true);
        dropZoneText.gameObject.SetActive(false);
    }
    public void showPrefabDropZone()
    {
        deleteMode = false;
        trashIcon.gameObject.SetActive(false);
        dropZoneText.gameObject.SetActive(true);
    }

    #endregion

    #region EventHandler
    public void OnDrop(PointerEventData eventData)
    {

        /*Quand on drop un prefab :
        - Si on drop un bloc code ( qui n'est pas un prefab), on créé un nouveau bloc fonction
        - Si on drop un bloc code ( qui est un prefab), on supprime ce bloc et le bloc fonction associé qui est en mémoire
        - Si on drop un bloc d'un autre type, on l'envoi à sa position de départ*/

        GameObject item = DragHandler.itemBeingDragged;
        if (item == null)
            return;
        Block block = item.GetComponent<Block>();
        if (block == null)
            return;

        //si c'est une poubelle, on supprime le prefab;
        if (deleteMode && block.isPrefab())
        {
            // The server copy is deleted outside Adventure mode only; the local dock entry is
            // removed in every mode.
            if (Settings.state != Settings.State.Adventure)
            {
                Renvevo.Api.ApiConnection.CodeDelete(block.CustomId.ToString(), null);
            }

            ContentFonction.instance.RemoveExistingPrefab(block.CustomId);
        }
        //si on a pas le droit de le drop, il retourne à sa position précédente
        else if (!block.canTurnToPrefab())
        {
            DragHandler dragHandler = item.GetComponent<DragHandler>();
            item.transform.SetParent(dragHandler.startParent);
            item.transform.position = dragHandler.startPosition;
        }
        else
            //on créé le bloc fonction à partir du bloc drop
            CreateBlocFonction(item.transform);

    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (DragHandler.itemBeingDragged != null
            && DragHandler.itemBeingDragged.transform.GetComponent<Block>() != null
            && DragHandler.itemBeingDragged.transform.GetComponent<Block>().type != Block.BlockType.tControle
            && DragHandler.itemBeingDragged.transform.GetComponent<Block>().type == Block.BlockType.tFonction
        )
        {
        }
    }
    public void OnPointerExit(PointerEventData eventData)
    {
    }
    #endregion
}
