/*
 * Builds one LayerSorter for each sorting layer in SortingLayer.layers and routes level objects to
 * the matching sorter, so each layer keeps its own order counter.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Renvevo.Level
{
    public class LayerSorterManager
    {
        public List<LayerSorter> layerSorters;

        public LayerSorterManager()
        {
            this.layerSorters = new List<LayerSorter>();
            int layerCount = SortingLayer.layers.Length;
            for (int i = 0; i < layerCount; i++)
            {
                this.layerSorters.Add(new LayerSorter(SortingLayer.layers[i]));
            }
        }

        public void InsertSorted(LevelObjectInstance levelObjectInstance)
        {
            // List.Find returns null when no sorter has the instance's layer id, so the next call
            // needs one to exist.
            LayerSorter sorter = layerSorters.Find((LayerSorter x) => x.layer.id == levelObjectInstance.GetSortingLayer().id);
            sorter.Add(levelObjectInstance);
        }

        public void InsertSortedInUI(LevelObjectInstance levelObjectInstance)
        {
            // Requires a layer named "UI" to be among the project's sorting layers.
            LayerSorter sorter = layerSorters.Find((LayerSorter x) => x.layer.name == "UI");
            sorter.AddToUI(levelObjectInstance);
        }
    }
}
