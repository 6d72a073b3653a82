/*
 * Fills the collection popup with one item for each level object the player owns in the selected
 * category, and highlights that category's button. OpenPopup opens the popin, builds the button
 * materials on first use and selects the IA category. Each category click then runs
 * UpdateMenuCollection, which brightens its button, deletes the old items and instantiates new
 * ones under scrollViewport, then resizes it to fit.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Renvevo.Level;
using MoreMountains.CorgiEngine;

namespace Renvevo
{
    public class MenuCollection : MonoBehaviour
    {
        public GameObject itemCollectionPrefab;

        public RectTransform scrollViewport;

        public GameObject containerItemCategory;

        public Image spriteBtnIA;
        public Image spriteBtnObject;
        public Image spriteBtnDecor;

        public Material matSaturate;

        public ScrollRect scroll;

        /// <summary>
        /// Selected category, set by the click handlers and OpenPopup.
        /// </summary>
        private BrickType category;

        private Material matSpriteIA;
        private Material matSpriteObject;
        private Material matSpriteDecor;

        #region unity functions

        private void Initialized()
        {
            // Each button gets its own copy of matSaturate, so _Val can differ per button without
            // touching the shared material.
            matSpriteIA = new Material(matSaturate);
            matSpriteObject = new Material(matSaturate);
            matSpriteDecor = new Material(matSaturate);

            spriteBtnIA.material = matSpriteIA;
            spriteBtnObject.material = matSpriteObject;
            spriteBtnDecor.material = matSpriteDecor;


			scroll.scrollSensitivity = Settings.speedScroll;
        }

        void OnEnable()
        {
        }

        #endregion

        #region Utilities

        /// <summary>
        /// The parameter shadows the category field, so the filter uses the value passed in.
        /// Objects from every list in Main.LevelObject are merged without duplicates. Each one
        /// whose idBrickParent is an inventory key and whose type matches gets an instance,
        /// initialised with its inventory count and named after this object plus its index in the
        /// merged list.
        /// </summary>
        public void RefreshScrollview(BrickType category)
        {
            RectTransform prefabRectTransform = itemCollectionPrefab.GetComponent<RectTransform>();

            System.Collections.Generic.List<LevelObject> items = new System.Collections.Generic.List<LevelObject>();
            for (int i = 0; i < Main.LevelObject.Length; i++)
            {
                for (int j = 0; j < Main.LevelObject[i].Count; j++)
                {
                    // An object of several universes is in each of their lists, and is listed once.
                    if (!items.Contains(Main.LevelObject[i][j])) items.Add(Main.LevelObject[i][j]);
                }
            }

            Dictionary<int, int> userInventory = Main.UserData.inventory;
            int numberOfItems = items.Count;
            float viewportWidth = scrollViewport.rect.width;
            float prefabHeight = prefabRectTransform.rect.height;

            int currentItemCount = 0;
            for (int i = 0; i < numberOfItems; i++)
            {
                LevelObject item = items[i];

                if (userInventory.ContainsKey(item.idBrickParent) && category == item.type)
                {
                    GameObject prefab = Instantiate(itemCollectionPrefab);
                    prefab.name = gameObject.name + "(" + i + ")";
                    prefab.transform.SetParent(scrollViewport.transform);
                    // SetParent keeps the world transform, which can change local scale under a
                    // scaled parent, so it is reset to 1.
                    prefab.transform.localScale = Vector3.one;
                    prefab.GetComponent<ItemCollection>().Init(item, userInventory[item.idBrickParent]);
                    currentItemCount++;
                }
            }

            // Rows hold 5 items, and the height is the rows plus 30 plus 40 between rows. For
            // example, 12 items with a 100-high prefab give 3 rows and 300 + 30 + 80 = 410, while
            // 0 items give 30 - 40 = -10. The bottom offset is placed that far below the top
            // offset.
            int verticalCount = Mathf.CeilToInt(currentItemCount / (5f));
            float viewportHeight = prefabHeight * verticalCount + 30 + (verticalCount - 1) * 40;
            scrollViewport.offsetMin = new Vector2(scrollViewport.offsetMin.x, -viewportHeight + scrollViewport.offsetMax.y);
        }

        // We must manually clear our scrollview when we want to change values
        void ClearScrollview()
        {
            // Destroy takes effect at the end of the frame, so the children stay in place during
            // the loop and GetChild(i) reaches each old one. Items that RefreshScrollview adds in
            // the same call come after the captured count and are kept.
            int childCount = scrollViewport.transform.childCount;
            for (int i = 0; i < childCount; ++i)
            {
                GameObject.Destroy(scrollViewport.transform.GetChild(i).gameObject);
            }
        }

        public void OnClickIACategory()
        {
            category = BrickType.IA;
            UpdateMenuCollection(category);
        }

        public void OnClickObjectCategory()
        {
            category = BrickType.OBJECT;
            UpdateMenuCollection(category);
        }

        public void OnClickDecorCategory()
        {
            category = BrickType.DECO;
            UpdateMenuCollection(category);
        }

        private void UpdateMenuCollection(BrickType pCategory)
        {
            UpdateIcones(pCategory);
            ClearScrollview();
            RefreshScrollview(pCategory);
        }

        private void UpdateIcones(BrickType category)
        {
            // All three buttons are reset to _Val 1 and the selected one is raised to 1.15; the
            // materials must already exist, since Initialized creates them.
            matSpriteIA.SetFloat("_Val", 1);
            matSpriteObject.SetFloat("_Val", 1);
            matSpriteDecor.SetFloat("_Val", 1);

            switch (category)
            {
                case BrickType.IA:
                    matSpriteIA.SetFloat("_Val", 1.15F);
                    break;
                case BrickType.DECO:
                    matSpriteDecor.SetFloat("_Val", 1.15F);
                    break;
                case BrickType.OBJECT:
                    matSpriteObject.SetFloat("_Val", 1.15F);
                    break;
            }
        }

        public void OpenPopup()
        {
            PopupManager.instance.OpenPersonalPopin(this.GetComponent<GenericPopup>(), false);

            // A null matSpriteIA marks the first opening, when the materials are built; each
            // opening starts back on the IA category.
            if (matSpriteIA == null)
            {
                Initialized();
            }

            category = BrickType.IA;
            UpdateMenuCollection(category);
        }
        #endregion
    }
}
