/*
 * Ghost is a melee enemy that can turn untouchable for a while: while `_isHide` is set it ignores
 * damage and trigger contacts and is faded to 0.2 alpha. `Move` sets a random first hide time.
 * `Hide` checks that time and the player's distance, then schedules its own reveal.
 */
using UnityEngine;

namespace Assets._Scripts.Game.Enemies
{
    internal class Ghost : MeleeFighter
    {
        public float HideCooldown;
        public float HideTime;
        public float Distance;
        private bool _isHide;
        private float _nextTime;

        public override void Move()
        {
            // The first allowed hide moment is picked at random, between now and HideCooldown
            // seconds from now.
            _nextTime = Time.time + Random.Range(0, HideCooldown);
            base.Move();
        }

        private void Hide()
        {
            if (_nextTime > Time.time) return;
            // The ghost does not hide while the player is closer than Distance.
            if (Vector2.Distance(transform.position, Player.Instance.transform.position) < Distance) return;
            _nextTime = Time.time + HideCooldown;
            _isHide = true;
            DOFade(.2f, .5f);
            // After HideTime seconds the ghost becomes hittable again and fades back to full alpha
            // over half a second.
            GameController.Instance.Schedule.Registrate(HideTime, () =>
                                                                  {
                                                                      _isHide = false;
                                                                      DOFade(1, .5f);
                                                                  });
        }
        public override bool GetDamage(int damage, string description = "")
        {
            // While hidden, a hit reports false ("not killed") and never reaches the base damage
            // logic.
            if (_isHide) return false;
            return base.GetDamage(damage, description);
        }
        protected override void OnTriggerEnter2D(Collider2D collision)
        {
            if (_isHide) return;
            base.OnTriggerEnter2D(collision);
        }
    }
}
