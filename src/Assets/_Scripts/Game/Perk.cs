/*
 * Serializable perk data: an id, a level limited to 1–10 in the inspector, its parameters, a cost,
 * a name and help text.
 */
using System;
using Assets._Scripts.Game.AttackObjects;
using Assets._Scripts.Game.Enemies;
using UnityEngine;

namespace Assets._Scripts.Game
{
    [Serializable]
    public class Perk
    {
        public Perks Id;
        [Range(1, 10)]
        public int Level = 1;
        public float[] Params;
        public int Cost;
        public String Name;
        public String Help;
    }
}
