/*
 * Serializable skill record edited in the inspector, where Level is limited to 1–3.
 */
using System;
using UnityEngine;

namespace Assets._Scripts.Game
{
	[Serializable]
	public class Skill
	{
        public Skills Id;
        public string Name;
        public string Help;
        [Range(1,3)]
        public int Level = 1;
        public float[] Params;
        public float Cooldown;
        public int Request;
    }
}
