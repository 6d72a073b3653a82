/*
 * Describes one placeable brick type for the level catalogue: display name, category, prefab,
 * sprites, tags, unlock data, stats and sorting layer. The parameterless constructor gives each
 * new entry a sequential idBrickParent from a static counter, while the two copy constructors
 * carry the source's id over. Customize turns an entry into a CUSTOM brick from a Custom payload.
 * InitializeAll fills prefab, thumbnail and atlas path from type and readableName, so it must run
 * before SpriteLoadFromAtlas, which reads spriteAtlasPath.
 */
using Assets.AssetManagment;
using static ContentFonction;
using I2.Loc.SimpleJSON;
using System;
using System.Collections.Generic;
using UnityEngine;
namespace Renvevo.Level
{
    [Serializable]
    public class LevelObject
    {
        /// <summary>
        /// Payload for Customize: its blockList is serialized into startCodeString and its name
        /// becomes readableName; the other fields are reachable only through the custom field.
        /// </summary>
        [Serializable]
        public class Custom
        {
            public int iD;
            public int referenceID;
            public string name;

            public int gravity;
            public int health;
            public float moveSpeed;
            public float fireSpeed;

            public List<BlockInstance> blockList;
        }
        // Indexes of ids 1001, 1002 and 2001, which head each catalogue list.
        public enum LevelObjectRef { Player, Flag, Ground }
        /// <summary>
        /// Shared by every LevelObject and advanced only by the parameterless constructor, so three
        /// entries built that way in a row get idBrickParent 0, 1 and 2; nothing shown resets it.
        /// </summary>
        public static int instanceCount = 0;
        public int idBrickParent;
        public List<LevelObjectInstance> Instances = new List<LevelObjectInstance>();
        public int objectInstanceCount;

        public string readableName;
        public BrickType type;
        public int positionInInventory;

        public GameObject prefab;

        public string spriteAtlasPath;
        [HideInInspector]
        public Sprite[] sprite;
        public Sprite thumbnail;

        public string startCodeString;
        public string tagString;
        public List<BlockTag> tagList = new List<BlockTag>();

        public int unlockPrice;
        public int unlockLevel = 1;
        public BrickQuality quality;

        public bool isUnlocked;
        public bool isConsumable;

        public UInt32 tileSizeX = 1;
        public UInt32 tileSizeY = 1;

        public int baseHealth = 0;
        public int substanceID = 0;
        public int mass = 0;
        public int gravity = 0;
        public int speed = 0;

        public SortingLayer sortingLayer;
        public int universe;

        public int maxHealth = 100;
        public int maxFireSpeed = 10;
        public int maxMoveSpeed = 10;

        public LevelObject.Custom custom;

        public LevelObject()
        {
            isUnlocked = true;
            idBrickParent = instanceCount;
            instanceCount++;
        }

        /// <summary>
        /// Copy Object from Source LOI to Object
        /// </summary>
        /// <param name="source">Current Object</param>
        public LevelObject(LevelObjectInstance source)
        {
            // Reads every value from the instance's levelObject, so that reference must be set.
            // Type, readableName, tagString and tagList are not copied and stay at their defaults,
            // with tagList as an empty new list.
            idBrickParent = source.levelObject.idBrickParent;
            sortingLayer = source.levelObject.sortingLayer;
            maxFireSpeed = source.levelObject.maxFireSpeed;
            maxHealth = source.levelObject.maxHealth;
            maxMoveSpeed = source.levelObject.maxMoveSpeed;
            prefab = source.levelObject.prefab;
            Debug.Log(source.levelObject.quality);
            quality = source.levelObject.quality;
            positionInInventory = source.levelObject.positionInInventory;
            // Arrays are reference types, so the copy and the source share one sprite array.
            sprite = source.levelObject.sprite;
            spriteAtlasPath = source.levelObject.spriteAtlasPath;
            startCodeString = source.levelObject.startCodeString;
            thumbnail = source.levelObject.thumbnail;
            tileSizeX = source.levelObject.tileSizeX;
            tileSizeY = source.levelObject.tileSizeY;
            isUnlocked = source.levelObject.isUnlocked;
            // Replaces the template's start code copied just above with the instance's own block
            // list as JSON, so the copy keeps the placed instance's code.
            startCodeString = Newtonsoft.Json.JsonConvert.SerializeObject(source.blockList);
            isConsumable = source.levelObject.isConsumable;
        }

        /// <summary>
        /// Copy Object from LevelObject
        /// </summary>
        /// <param name="source">Current Object</param>
        public LevelObject(LevelObject source)
        {
            // Keeps the source's id instead of drawing a new one from instanceCount.
            idBrickParent = source.idBrickParent;
            type = source.type;
            readableName = source.readableName;
            prefab = source.prefab;
            sortingLayer = source.sortingLayer;
            maxFireSpeed = source.maxFireSpeed;
            maxHealth = source.maxHealth;
            maxMoveSpeed = source.maxMoveSpeed;
            quality = source.quality;
            positionInInventory = source.positionInInventory;
            sprite = source.sprite;
            spriteAtlasPath = source.spriteAtlasPath;
            startCodeString = source.startCodeString;
            thumbnail = source.thumbnail;
            tileSizeX = source.tileSizeX;
            tileSizeY = source.tileSizeY;
            isUnlocked = source.isUnlocked;
            startCodeString = source.startCodeString;
            isConsumable = source.isConsumable;
            // A new list, so adding tags to the copy leaves the source's tagList unchanged; the
            // sprite array, by contrast, stays shared.
            tagList = new List<BlockTag>(source.tagList);
            tagString = source.tagString;
        }

        /// <summary>
        /// set the layer through a switch that represent BrickType type
        /// </summary>
        public void SetLayer()
        {
            // Array.Find returns a default SortingLayer when no layer has the given name. Several
            // types share a layer: BONUS and LESSON use PreForground, OBJECT and PIPE use
            // Platforms, and LOGIC, CHECKPOINT, TELEPORTER and any other type use Default.
            switch (type)
            {
                case BrickType.TILE:
                    sortingLayer = Array.Find(SortingLayer.layers, x => x.name == "PreBackground");
                    break;
                case BrickType.BONUS:
                    sortingLayer = Array.Find(SortingLayer.layers, x => x.name == "PreForground");
                    break;
                case BrickType.LOGIC:
                    sortingLayer = Array.Find(SortingLayer.layers, x => x.name == "Default");
                    break;
                case BrickType.OBJECT:
                    sortingLayer = Array.Find(SortingLayer.layers, x => x.name == "Platforms");
                    break;
                case BrickType.IA:
                    sortingLayer = Array.Find(SortingLayer.layers, x => x.name == "IA");
                    break;
                case BrickType.DECO:
                    sortingLayer = Array.Find(SortingLayer.layers, x => x.name == "BackgroundDeco");
                    break;
                case BrickType.LESSON:
                    sortingLayer = Array.Find(SortingLayer.layers, x => x.name == "PreForground");
                    break;
                case BrickType.CHECKPOINT:
                    sortingLayer = Array.Find(SortingLayer.layers, x => x.name == "Default");
                    break;
                case BrickType.PIPE:
                    sortingLayer = Array.Find(SortingLayer.layers, x => x.name == "Platforms");
                    break;
                case BrickType.TELEPORTER:
                    sortingLayer = Array.Find(SortingLayer.layers, x => x.name == "Default");
                    break;
                default:
                    sortingLayer = Array.Find(SortingLayer.layers, x => x.name == "Default");
                    break;
            }
        }

        /// <summary>
        /// convert the string tagList in a BlockTag list
        /// </summary>
        public void handleTagList()
        {
            // Tags are appended without clearing tagList, so a second call adds every tag again. A
            // JSON array of two names adds two tags in array order. Enum.Parse ignores case but
            // throws on a name BlockTag does not define.
            JSONNode strValue = JSON.Parse(tagString);
            if (strValue != null)
            {
                // A null AsArray is treated as a single value, which becomes one tag.
                if (strValue.AsArray == null)
                {
                    tagList.Add((BlockTag)Enum.Parse(typeof(BlockTag), strValue.Value, true));
                }
                else
                {
                    for (int i = 0; i < strValue.AsArray.Count; i++)
                    {
                        tagList.Add((BlockTag)Enum.Parse(typeof(BlockTag), strValue.AsArray[i], true));
                    }
                }
            }
        }

        /// <summary>
        /// Only the block list, name and type are applied. The payload's gravity, health, moveSpeed
        /// and fireSpeed are not copied into the entry's own fields.
        /// </summary>
        public void Customize(Custom val_data)
        {
            startCodeString = Newtonsoft.Json.JsonConvert.SerializeObject(val_data.blockList);
            custom = val_data;
            readableName = custom.name;
            type = BrickType.CUSTOM;
        }

        /// <summary>
        /// get the quality from enum BrickQuality
        /// </summary>
        /// <returns>The associated value</returns>
        public int getRarity()
        {
            // COMMON maps to 1, RARE to 2, EPIC to 3 and LEGENDARY to 4; any other quality falls
            // back to 1.
            int tmpRarity = 1;
            switch (quality)
            {
                case BrickQuality.COMMON:
                    tmpRarity = 1;
                    break;
                case BrickQuality.RARE:
                    tmpRarity = 2;
                    break;
                case BrickQuality.EPIC:
                    tmpRarity = 3;
                    break;
                case BrickQuality.LEGENDARY:
                    tmpRarity = 4;
                    break;
                default:
                    tmpRarity = 1;
                    break;
            }
            return tmpRarity;
        }

        public void SpriteLoadFromAtlas()
        {
            // Only TILE bricks load their sprite array here; for every other type, sprite keeps
            // whatever it already held.
            if (type == BrickType.TILE)
            {
                // Resources.LoadAll returns every sprite stored under that Resources path, in the
                // form InitializeAll builds as Sprites/Bricks/ plus readableName.
                sprite = Resources.LoadAll<Sprite>(spriteAtlasPath);
            }
        }

        public static void InitializeAll(List<LevelObject> levelObject)
        {
            for (int i = 0; i < levelObject.Count; i++)
            {
                // The enum value prints as its name, so a TILE entry named Stone looks for
                // Build/Prefab/TILE/Stone and Build/Thumbnail/TILE/Stone. Renaming an entry or its
                // type changes which assets are found.
                levelObject[i].prefab = RessourcesBank.GetAsset<GameObject>("Build/Prefab/" + levelObject[i].type + "/" + levelObject[i].readableName);
                levelObject[i].thumbnail = RessourcesBank.GetAsset<Sprite>("Build/Thumbnail/" + levelObject[i].type + "/" + levelObject[i].readableName);
                levelObject[i].spriteAtlasPath = "Sprites/Bricks/" + levelObject[i].readableName;
            }
        }

        public int GetDefaultInstanceLayer()
        {
            // DECO returns 0; every other type, listed or not, returns 2.
            switch (type)
            {
                case BrickType.TILE:
                    return 2;
                case BrickType.BONUS:
                    return 2;
                case BrickType.OBJECT:
                    return 2;
                case BrickType.IA:
                    return 2;
                case BrickType.DECO:
                    return 0;
                case BrickType.LESSON:
                    return 2;
                case BrickType.CHECKPOINT:
                    return 2;
                case BrickType.PIPE:
                    return 2;
                default:
                    return 2;
            }
        }
    }
}
