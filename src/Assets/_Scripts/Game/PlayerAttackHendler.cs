/*
 * Raises OnAttack whenever OnAttackHendler is called; Player.Init subscribes to it.
 */
using System;
using UnityEngine;

namespace Assets._Scripts.Game
{
	public class PlayerAttackHendler : MonoBehaviour
    {
        public event Action OnAttack;

        public void OnAttackHendler()
        {
            if (OnAttack != null)
            {
                OnAttack();
            }
        }
	}
}
