/*
 * Renumbers the renderers of a level object so they draw in a fixed sequence within a sorting
 * layer. GetSortedRenderers gathers SpriteRenderer, SpriteMeshInstance and SkinnedMeshRenderer
 * components under the object and orders them by their current sortingOrder. SortRenderers then
 * hands out consecutive orders from the nextOrderInLayer counter and sets the layer id on each
 * one. The counter only grows here, so objects added later draw above those added earlier through
 * the same sorter.
 */
using Anima2D;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Renvevo.Level
{
    public class LayerSorter
    {
        public bool DynamicUpdate;

        /// <summary>
        /// Next sortingOrder to hand out. Each renderer assigned advances it by one, and nothing
        /// here resets it, so repeated calls keep counting upward.
        /// </summary>
        public int nextOrderInLayer;

        /// <summary>
        /// Set by the constructor; LayerSorterManager finds sorters by this layer's id or name.
        /// </summary>
        public SortingLayer layer;

        public LayerSorter(SortingLayer sortingLayer)
        {
            this.layer = sortingLayer;
        }

        public void Add(LevelObjectInstance levelObjectInstance)
        {
            // Targets the layer the instance reports, not this sorter's own layer field.
            this.SortRenderers(levelObjectInstance, levelObjectInstance.GetSortingLayer().id);
        }

        public void AddToUI(LevelObjectInstance levelObjectInstance)
        {
            // Looks up the sorting layer named "UI" by name among all project layers.
            this.SortRenderers(levelObjectInstance, Array.Find<SortingLayer>(SortingLayer.layers, (SortingLayer x) => x.name == "UI").id);
        }

        public void SortRenderers(LevelObjectInstance levelObjectInstance, int sortingLayerID)
        {
            // With nextOrderInLayer at 10 and renderers whose current orders are 5, -2 and 3, they
            // are visited as -2, 3, 5 and receive 10, 11 and 12, which leaves the counter at 13.
            List<object> sortedRenderers = this.GetSortedRenderers(levelObjectInstance);
            int count = sortedRenderers.Count;
            for (int i = 0; i < count; i++)
            {
                // SpriteRenderer and SkinnedMeshRenderer pass the Renderer cast, while
                // SpriteMeshInstance items are handled by the second branch.
                Renderer renderer = sortedRenderers[i] as Renderer;
                SpriteMeshInstance spriteMeshInstance = sortedRenderers[i] as SpriteMeshInstance;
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
            // Re-adds each instance in list order, continuing from the current counter, so list
            // position decides the stacking between objects.
            for (int i = levelObjectInstances.Count, j = 0; j < i; j++)
            {
                this.Add(levelObjectInstances[j]);
            }
        }

        public List<object> GetSortedRenderers(LevelObjectInstance levelObjectInstance)
        {
            List<object> list = new List<object>();
            // An instance with no obj yields an empty list and consumes no orders.
            if (levelObjectInstance.obj != null)
            {
                SpriteRenderer[] spriteRenderers = levelObjectInstance.obj.GetComponentsInChildren<SpriteRenderer>();
                SpriteMeshInstance[] spriteMeshInstances = levelObjectInstance.obj.GetComponentsInChildren<SpriteMeshInstance>();
                SkinnedMeshRenderer[] skinnedMeshRenderers = levelObjectInstance.obj.GetComponentsInChildren<SkinnedMeshRenderer>();
                int count = spriteRenderers.Length;
                for (int i = 0; i < count; i++)
                {
                    list.Add(spriteRenderers[i]);
                }
                count = spriteMeshInstances.Length;
                for (int j = 0; j < count; j++)
                {
                    list.Add(spriteMeshInstances[j]);
                }
                count = skinnedMeshRenderers.Length;
                for (int k = 0; k < count; k++)
                {
                    list.Add(skinnedMeshRenderers[k]);
                }
                // Sorting by the existing sortingOrder keeps the relative stacking already set on
                // the object through renumbering. List.Sort is not stable, so ties may come out in
                // any order.
                list.Sort(new Comparison<object>(LayerSorter.CompareRenderer));
            }
            return list;
        }

        private static int CompareRenderer(object x, object y)
        {
            // Items of neither type compare as order 0.
            int orderX = 0;
            int orderY = 0;
            Renderer rendererX = x as Renderer;
            Renderer rendererY = y as Renderer;
            SpriteMeshInstance spriteMeshX = x as SpriteMeshInstance;
            SpriteMeshInstance spriteMeshY = y as SpriteMeshInstance;
            if (rendererX != null)
            {
                orderX = rendererX.sortingOrder;
            }
            if (rendererY != null)
            {
                orderY = rendererY.sortingOrder;
            }
            if (spriteMeshX != null)
            {
                orderX = spriteMeshX.sortingOrder;
            }
            if (spriteMeshY != null)
            {
                orderY = spriteMeshY.sortingOrder;
            }
            return orderX.CompareTo(orderY);
        }
    }
}
