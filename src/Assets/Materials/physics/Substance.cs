/*
 * Serializable data record describing one material's physical and thermal traits, edited in the
 * Unity inspector, with a static list that every instance can share as a common registry of
 * substances.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Materials.physics
{
    [System.Serializable]
    public class Substance
    {
        [HideInInspector] 
        public int id;
        public string name = "default";
        public PhysicsMaterial2D materialPhysic;


        [Space(5)]
        [Header("Basic Property")]
        [Space(5)]
        [Range(1,200)]
        public float solidity = 100;

        [Range(0, 2)] [Tooltip("Réduction des dégats infligés : 0 rend l'objet insensible aux dégats")]
        public float resistanceCoef = 1;
        [Range(0, 2)] [Tooltip("Sensibilité aux réactions physiques des éléments gameplay (explosions, repulse...)")]
        public float physicReactionSensibility = 1;

        [Space(15)]
        [Header("Temperature Property")]
        [Space(5)]
        public bool canBurn = false;
        [Range(1,200)]
        public float ignitionTemperature = 120;

        /// <summary>
        /// Static, so one list is shared across all Substance instances and persists for the whole
        /// session.
        /// </summary>
        public static List<Substance> substanceList = new List<Substance>();
    }
}
