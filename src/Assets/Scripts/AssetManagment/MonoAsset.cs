/*
 * Pairs a loaded Unity object with the AssetSource it was loaded from.
 */
using UnityEngine;

namespace Assets.Scripts.AssetManagment
{
    public class MonoAsset
    {
        public Object asset = null;
        public AssetSource loadSource = 0;

        public MonoAsset(Object pAsset, AssetSource src)
        {
            asset = pAsset;
            loadSource = src;
        }
    }
}
