/*
 * Builds a character's look from four skin-part prefabs (fur, hat, clothes, stick) bound to one 2D
 * bone rig. Initialize maps bone names to Bone2D components and reads the equipped parts from user
 * data, using default prefabs for any that are missing. It then points each prefab's skinned
 * meshes at the rig's bones and instantiates the prefabs under the rig's parent, recording their
 * child sprites per group. The four prefab references are static, so every manager in the static
 * registry shares them, and Initialize must run after Awake with bonesRoot assigned.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Anima2D;
using Assets.AssetManagment;
using Renvevo;

public class CharacterCustomizationManager : MonoBehaviour
{

    /// <summary>
    /// Group ids match CustomizationObject.type; DeleteSprites and InstantiateAppearance use id
    /// minus one as the spriteObjects index, so groups 1 to 4 map to lists 0 to 3.
    /// </summary>
    public const int FUR_GROUP = 1;
    public const int HAT_GROUP = 2;
    public const int CLOTHES_GROUP = 3;
    public const int STICK_GROUP = 4;

    /// <summary>
    /// Created by the first Awake; each manager adds itself on Awake and removes itself on
    /// OnDestroy, and InitializeAll walks this list.
    /// </summary>
    public static List<CharacterCustomizationManager> instances;

    public bool isUI;

    /// <summary>
    /// Static, so a part chosen through one manager is also what every other manager instantiates
    /// on its next SetCustomAppearance.
    /// </summary>
    public static GameObject furSprites;
    public static GameObject hatSprites;
    public static GameObject clothesSprites;
    public static GameObject stickSprites;
    public GameObject clothesRoot;

    public GameObject bonesRoot;
    /// <summary>
    /// Filled by SetUpBoneDictionnary from every Transform under bonesRoot, bonesRoot included; a
    /// value is null when that Transform has no Bone2D.
    /// </summary>
    private Dictionary<string, Bone2D> boneDictionnary;

    private GameObject furInstance;
    private GameObject hatInstance;
    private GameObject clothesInstance;
    private GameObject stickInstance;

    /// <summary>
    /// One list per group, holding the child GameObjects of the current instance so DeleteSprites
    /// can remove them later.
    /// </summary>
    private List<List<GameObject>> spriteObjects;

    public void Awake()
    {
        if (instances == null)
        {
            instances = new List<CharacterCustomizationManager>();
        }
        instances.Add(this);
        // Exactly four lists, one per group id, created before any other method indexes into them.
        spriteObjects = new List<List<GameObject>>();
        spriteObjects.Add(new List<GameObject>());
        spriteObjects.Add(new List<GameObject>());
        spriteObjects.Add(new List<GameObject>());
        spriteObjects.Add(new List<GameObject>());
    }

    public void OnDestroy()
    {
        instances.Remove(this);
    }

    public void Initialize()
    {
        // The dictionary has to exist before SetCustomAppearance, because RebindSprites looks up
        // bone names in it.
        SetUpBoneDictionnary(bonesRoot);
        GetAppearanceFromUserData();
        SetCustomAppearance(bonesRoot);
        // Deactivating then reactivating the parent makes Unity run OnDisable and OnEnable on its
        // active components, including the freshly instantiated parts.
        bonesRoot.transform.parent.gameObject.SetActive(false);
        bonesRoot.transform.parent.gameObject.SetActive(true);
    }

    private void GetAppearanceFromUserData()
    {
        CustomizationObject skinPart;
        // If several equipped entries share a type, the last one wins; entries with a null prefab
        // or a type outside 1 to 4 are ignored.
        int equippedCount = Renvevo.Main.UserData.equippedCustomizationObjects.Count;
        bool hasFur = false, hasHat = false, hasClothes = false, hasStick = false;
        for (int i = 0; i < equippedCount; i++)
        {
            skinPart = Renvevo.Main.UserData.equippedCustomizationObjects[i];
            if (skinPart.prefab != null)
            {
                switch (skinPart.type)
                {
                    case FUR_GROUP:
                    {
                        furSprites = skinPart.prefab;
                        hasFur = true;
                        break;
                    }
                    case HAT_GROUP:
                    {
                        hatSprites = skinPart.prefab;
                        hasHat = true;
                        break;
                    }
                    case CLOTHES_GROUP:
                    {
                        clothesSprites = skinPart.prefab;
                        hasClothes = true;
                        break;
                    }
                    case STICK_GROUP:
                    {
                        stickSprites = skinPart.prefab;
                        hasStick = true;
                        break;
                    }
                }
            }
        }

        // Each group with no usable equipped entry loads its default prefab from RessourcesBank,
        // so all four static references are set once this method returns.
        if (!hasFur)
        {
            Debug.LogWarning("Customization : the player doesn't have a fur equipped, going back to default");
            furSprites = RessourcesBank.GetAsset<GameObject>("prefab/perso/skinparts/default/fur_default");
        }
        if (!hasHat)
        {
            Debug.LogWarning("Customization : the player doesn't have a hat equipped, going back to default");
            hatSprites = RessourcesBank.GetAsset<GameObject>("prefab/perso/skinparts/default/hat_default");
        }
        if (!hasClothes)
        {
            Debug.LogWarning("Customization : the player doesn't have clothes equipped, going back to default");
            clothesSprites = RessourcesBank.GetAsset<GameObject>("prefab/perso/skinparts/default/clothes_default");
        }
        if (!hasStick)
        {
            Debug.LogWarning("Customization : the player doesn't have a stick equipped, going back to default");
            stickSprites = RessourcesBank.GetAsset<GameObject>("prefab/perso/skinparts/default/stick_default");
        }
    }

    /// <summary>
    /// Removes the group's recorded child sprites and then its instance root before storing the new
    /// prefab; nothing is instantiated here.
    /// </summary>
    private void ReplaceSprites(int spriteGroup, GameObject newSprites)
    {
        DeleteSprites(spriteGroup);

        switch (spriteGroup)
        {
            case FUR_GROUP:
                Destroy(furInstance);
                furSprites = newSprites;
                break;

            case HAT_GROUP:
                Destroy(hatInstance);
                hatSprites = newSprites;
                break;

            case CLOTHES_GROUP:
                Destroy(clothesInstance);
                clothesSprites = newSprites;
                break;

            case STICK_GROUP:
                Destroy(stickInstance);
                stickSprites = newSprites;
                break;
        }
    }

    /// <summary>
    /// Update the bones pointed by the sprite meshes, so all of the skinned meshes are properly linked to the appropriate Bone2D
    /// </summary>
    private void RebindSprites(GameObject newSprites)
    {
        // The true argument includes inactive children. The prefab asset itself is edited, so the
        // instances made later in InstantiateAppearance copy these bindings.
        SpriteMeshInstance[] meshInstances = newSprites.GetComponentsInChildren<SpriteMeshInstance>(true);
        {
            int instLength = meshInstances.Length, i = 0;
            List<Bone2D> bones;
            for (; i < instLength; i++)
            {
                bones = meshInstances[i].bones;
                // Only slots that have a matching name are rebound. For example, with 3 bones and
                // 2 names, the third bone stays unchanged, as does any slot whose name is absent
                // or maps to null.
                for (int k = meshInstances[i].bones.Count, j = 0; j < k; j++)
                {
                    if (j < meshInstances[i].boneNames.Count)
                    {
                        Bone2D b2d;
                        boneDictionnary.TryGetValue(meshInstances[i].boneNames[j], out b2d);
                        if (b2d != null)
                        {
                            bones[j] = b2d;
                        }
                    }
                }
                meshInstances[i].bones = bones;
            }
        }
    }

    /// <summary>
    /// With reset set, all four groups are cleared and their current static prefabs are kept before
    /// re-instantiating, so calling this repeatedly does not stack duplicate parts.
    /// </summary>
    public void SetCustomAppearance(GameObject bones, bool reset = true)
    {
        this.bonesRoot = bones;
        RebindAppearance();
        if (reset)
        {
            ReplaceSprites(FUR_GROUP, furSprites);
            ReplaceSprites(HAT_GROUP, hatSprites);
            ReplaceSprites(CLOTHES_GROUP, clothesSprites);
            ReplaceSprites(STICK_GROUP, stickSprites);
        }
        InstantiateAppearance(bones.transform.parent, isUI);
    }

    /// <summary>
    /// The type must be 1 to 4; any other value makes DeleteSprites index outside spriteObjects.
    /// The following SetCustomAppearance re-instantiates all four groups, not just this one.
    /// </summary>
    public void SwitchSkinPart(CustomizationObject customizationObject)
    {
        ReplaceSprites(customizationObject.type, customizationObject.prefab);
        SetCustomAppearance(bonesRoot);
    }

    /// <summary>
    /// Each part is parented to rootTransform and moved to its local origin. Each instance gets a
    /// fixed name whatever prefab was used.
    /// </summary>
    private void InstantiateAppearance(Transform rootTransform, bool isUI = false)
    {

        furInstance = Instantiate(furSprites, Vector3.zero, Quaternion.identity, rootTransform);
        furInstance.transform.localPosition = Vector3.zero;
        furInstance.name = "Fur_Default";

        hatInstance = Instantiate(hatSprites, Vector3.zero, Quaternion.identity, rootTransform);
        hatInstance.transform.localPosition = Vector3.zero;
        hatInstance.name = "Hat_Default";

        clothesInstance = Instantiate(clothesSprites, Vector3.zero, Quaternion.identity, rootTransform);
        clothesInstance.transform.localPosition = Vector3.zero;
        clothesInstance.name = "Clothes_Default";

        stickInstance = Instantiate(stickSprites, Vector3.zero, Quaternion.identity, rootTransform);
        stickInstance.transform.localPosition = Vector3.zero;
        stickInstance.name = "Stick_Default";

        // Children are visited last to first, so a part with 3 children is stored as child 2, 1,
        // 0. When isUI is set, every child needs a SpriteMeshInstance, because its sorting layer
        // is changed to "popup".
        int childsCount = furInstance.transform.childCount;
        for (int i = 0; i < childsCount; i++)
        {
            if (isUI)
            {
                furInstance.transform.GetChild((childsCount - 1) - i).GetComponent<SpriteMeshInstance>().sortingLayerName = "popup";
            }
            spriteObjects[0].Add(furInstance.transform.GetChild((childsCount - 1) - i).gameObject);
        }

        childsCount = hatInstance.transform.childCount;
        for (int i = 0; i < childsCount; i++)
        {
            if (isUI)
            {
                hatInstance.transform.GetChild((childsCount - 1) - i).GetComponent<SpriteMeshInstance>().sortingLayerName = "popup";
            }
            spriteObjects[1].Add(hatInstance.transform.GetChild((childsCount - 1) - i).gameObject);
        }

        childsCount = clothesInstance.transform.childCount;
        for (int i = 0; i < childsCount; i++)
        {
            if (isUI)
            {
                clothesInstance.transform.GetChild((childsCount - 1) - i).GetComponent<SpriteMeshInstance>().sortingLayerName = "popup";
            }
            spriteObjects[2].Add(clothesInstance.transform.GetChild((childsCount - 1) - i).gameObject);
        }

        childsCount = stickInstance.transform.childCount;
        for (int i = 0; i < childsCount; i++)
        {
            if (isUI)
            {
                stickInstance.transform.GetChild((childsCount - 1) - i).GetComponent<SpriteMeshInstance>().sortingLayerName = "popup";
            }
            spriteObjects[3].Add(stickInstance.transform.GetChild((childsCount - 1) - i).gameObject);
        }
    }

    private void RebindAppearance()
    {
        RebindSprites(furSprites);
        RebindSprites(hatSprites);
        RebindSprites(clothesSprites);
        RebindSprites(stickSprites);
    }

    /// <summary>
    /// Dictionary.Add throws if two Transforms under the root share a name, so bone names must be
    /// unique.
    /// </summary>
    private void SetUpBoneDictionnary(GameObject bonesRoot)
    {
        boneDictionnary = new Dictionary<string, Bone2D>();
        Transform[] bones = bonesRoot.GetComponentsInChildren<Transform>(true);
        for (int i = 0, c = bones.Length; i < c; i++)
        {
            boneDictionnary.Add(bones[i].name.ToString(), bones[i].GetComponent<Bone2D>());
        }
    }

    private void DeleteSprites(int spriteGroup)
    {
        // Destroys from the end of the list, then clears it so the next InstantiateAppearance
        // starts from empty.
        for (int i = spriteObjects[spriteGroup - 1].Count - 1; i >= 0; i--)
        {
            Destroy(spriteObjects[spriteGroup - 1][i]);
        }
        spriteObjects[spriteGroup - 1].Clear();
    }

    /// <summary>
    /// Needs at least one Awake to have run; otherwise instances is still null.
    /// </summary>
    public static void InitializeAll()
    {
        for (int j = 0; j < instances.Count; j++)
        {
            instances[j].Initialize();
        }
    }

}
