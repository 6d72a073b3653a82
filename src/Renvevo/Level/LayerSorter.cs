using Anima2D;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Renvevo.Level
{
    /// <summary>
    /// Renumbers an object's renderers into one counter per sorting layer, so each object added
    /// draws above every object added before it through the same sorter.
    /// </summary>
    public class LayerSorter
    {
        public bool DynamicUpdate;

        /// <summary>
        /// Only ever increases; each sprite or mesh takes one value. Three renderers starting at 10
        /// get 10, 11, 12 and leave 13.
        /// </summary>
        public int nextOrderInLayer;

        public SortingLayer layer;

        public LayerSorter(SortingLayer sortingLayer)
        {
            this.layer = sortingLayer;
        }

        public void Add(LevelObjectInstance levelObjectInstance)
        {
            this.SortRenderers(levelObjectInstance, levelObjectInstance.GetSortingLayer().id);
        }

        public void AddToUI(LevelObjectInstance levelObjectInstance)
        {
            // Throws if no layer named "UI" exists, since Array.Find then returns a default
            // struct.
            this.SortRenderers(levelObjectInstance, Array.Find<SortingLayer>(SortingLayer.layers, (SortingLayer x) => x.name == "UI").id);
        }

        public void SortRenderers(LevelObjectInstance levelObjectInstance, int sortingLayerID)
        {
            // Ranking by the current sortingOrder keeps the object's internal stacking while
            // shifting it past earlier objects.
            List<object> sortedRenderers = this.GetSortedRenderers(levelObjectInstance);
            int num = sortedRenderers.Count;
            for (int i = 0; i < num; i++)
            {
                Renderer renderer = sortedRenderers[i] as Renderer;
                SpriteMeshInstance spriteMeshInstance = sortedRenderers[i] as SpriteMeshInstance;
                // A SpriteMeshInstance is not a Renderer, so at most one of these branches applies
                // to an entry.
                if (renderer != null)
                {
                    renderer.sortingOrder = this.nextOrderInLayer;
                    renderer.sortingLayerID = sortingLayerID;
                    this.nextOrderInLayer++;
                }
                if (spriteMeshInstance != null)
                {
                    spriteMeshInstance.sortingOrder = this.nextOrderInLayer;
                    spriteMeshInstance.sortingLayerID = sortingLayerID;
                    this.nextOrderInLayer++;
                }
            }
        }

        public void ReSort(List<LevelObjectInstance> levelObjectInstances)
        {
            // Does not reset nextOrderInLayer, so the instances are renumbered above all values
            // already issued, in list order.
            for (int i = levelObjectInstances.Count, j = 0; j < i; j++)
            {
                this.Add(levelObjectInstances[j]);
            }
        }

        public List<object> GetSortedRenderers(LevelObjectInstance levelObjectInstance)
        {
            List<object> list = new List<object>();
            // An instance without obj yields an empty list and leaves the counter unchanged.
            if (levelObjectInstance.obj != null)
            {
                SpriteRenderer[] componentsInChildren = levelObjectInstance.obj.GetComponentsInChildren<SpriteRenderer>();
                SpriteMeshInstance[] componentsInChildren2 = levelObjectInstance.obj.GetComponentsInChildren<SpriteMeshInstance>();
                SkinnedMeshRenderer[] componentsInChildren3 = levelObjectInstance.obj.GetComponentsInChildren<SkinnedMeshRenderer>();
                int num = componentsInChildren.Length;
                for (int i = 0; i < num; i++)
                {
                    list.Add(componentsInChildren[i]);
                }
                num = componentsInChildren2.Length;
                for (int j = 0; j < num; j++)
                {
                    list.Add(componentsInChildren2[j]);
                }
                num = componentsInChildren3.Length;
                for (int k = 0; k < num; k++)
                {
                    list.Add(componentsInChildren3[k]);
                }
                // List.Sort is unstable, so equal orders may swap relative position between calls.
                list.Sort(new Comparison<object>(LayerSorter.CompareRenderer));
            }
            return list;
        }

        /// <summary>
        /// Entries of neither type count as order 0.
        /// </summary>
        private static int CompareRenderer(object x, object y)
        {
            int num = 0;
            int num2 = 0;
            Renderer renderer = x as Renderer;
            Renderer renderer2 = y as Renderer;
            SpriteMeshInstance spriteMeshInstance = x as SpriteMeshInstance;
            SpriteMeshInstance spriteMeshInstance2 = y as SpriteMeshInstance;
            if (renderer != null)
            {
                num = renderer.sortingOrder;
            }
            if (renderer2 != null)
            {
                num2 = renderer2.sortingOrder;
            }
            if (spriteMeshInstance != null)
            {
                num = spriteMeshInstance.sortingOrder;
            }
            if (spriteMeshInstance2 != null)
            {
                num2 = spriteMeshInstance2.sortingOrder;
            }
            return num.CompareTo(num2);
        }
    }
}
