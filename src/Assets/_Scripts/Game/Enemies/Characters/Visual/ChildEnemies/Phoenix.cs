/*
 * Phoenix is a melee enemy with a two-stage death. The first `Death` call turns it into an egg.
 * The egg state hides the HP bar, disables the main collider and locks movement. It also replaces
 * current and default HP with EggHp and saves the current animation state. `EnableAgg` shows the
 * bar at HpHplderPosY and enables AggCollider, so the egg can take hits through the `GetDamage`
 * override. A second `Death` call runs `Revival` and then the real death. `RestoreFromDefault`
 * puts back the saved default HP, bar position and collider setup.
 */
using DG.Tweening;
using UnityEngine;

namespace Assets._Scripts.Game.Enemies
{
    internal class Phoenix : MeleeFighter
    {
        public Collider2D AggCollider;
        public float EggHp;
        public float HpHplderPosY;
        private int _deathCount;
        /// <summary>
        /// This holds the animation state from before the egg stage; `Revival` returns to it.
        /// </summary>
        private AnimState _privAnimState;
        private float _hpHolderStartPos;
        private float _defaultHp;
        /// <summary>
        /// While true, `Move` refreshes the animation speed but does not start movement.
        /// </summary>
        private bool _lock;

        public override void Init(System.Action onDeath, System.Action onAttack)
        {
            _lock = false;
            // The bar's starting height and the default HP are saved here, because `InitEgg`
            // overwrites `DefaultStats.Hp` and `EnableAgg` moves the bar.
            _hpHolderStartPos = HpHolder.localPosition.y;
            _defaultHp = DefaultStats.Hp;
            base.Init(onDeath, onAttack);
        }
        public override void Death()
        {
            // The first call creates the egg and counts it. The second call restores state, resets
            // the counter and dies through `MeleeFighter.Death`.
            if (_deathCount > 0)
            {
                Animator.Play("Phoenix Fly");
                Revival();
                _deathCount = 0;
                _lock = false;
                base.Death();
            }
            else
            {
                _deathCount++;
                InitEgg();
            }
        }

        private void InitEgg()
        {
            HpHolder.gameObject.SetActive(false);
            // With the main collider off, hits are rejected until `EnableAgg` turns on
            // AggCollider.
            Collider.enabled = false;
            _lock = true;
            transform.DOKill();
            // Default HP is replaced too, so `Enemy.SetHp` scales the bar against EggHp and shows
            // it as full.
            DefaultStats.Hp = EggHp;
            Stats.Hp = EggHp;
            _privAnimState = AnimState;
            AnimState = AnimState.Egg;
            SetAnimation(AnimState);
        }

        public void EnableAgg()
        {
            HpHolder.gameObject.SetActive(true);
            HpHolder.transform.localPosition = new Vector3(HpHolder.transform.localPosition.x, HpHplderPosY);
            AggCollider.enabled = true;
        }
        public override bool GetDamage(int damage, string format = "")
        {
            // Unlike `Enemy.GetDamage`, a hit is accepted when either collider is enabled.
            if (!Collider.enabled && !AggCollider.enabled) return false;
            GameController.Instance.DamageDone += damage;
            Stats.Hp -= damage;
            if (string.IsNullOrEmpty(format)) ShowText(damage.ToString(), Color.white, 30);
            else
            {
                // The format is "text|colour|size". For example, "Crit {0}|#ff0012|40" with 12
                // damage shows "Crit 12" in the colour from parts[1] at size 40.
                var parts = format.Split('|');
                ShowText(string.Format(parts[0], damage), All.Feature.HexToColor(parts[1]), int.Parse(parts[2]));
            }
            if (Stats.Hp <= 0f)
            {
                Death();
                return true;
            }
            return false;
        }

        public void Revival()
        {
            _lock = false;
            // `Move` is called only when the phoenix was moving before; `_lock` was already
            // cleared above, so it is not blocked.
            if (_privAnimState == AnimState.Move) Move();
            AnimState = _privAnimState;
            SetAnimation(AnimState);
            RestoreFromDefault();
        }
        protected override void RestoreFromDefault()
        {
            // The saved default HP is put back before the base call runs.
            DefaultStats.Hp = _defaultHp;
            HpHolder.gameObject.SetActive(true);
            HpHolder.transform.localPosition = new Vector3(HpHolder.transform.localPosition.x, _hpHolderStartPos);
            AggCollider.enabled = false;
            Collider.enabled = true;
            base.RestoreFromDefault();
        }
        public override void Move()
        {
            if (!IsOnScen || IsRoot || IsStan) return;
            // Animation speed is updated even while locked, so the egg state plays at its own
            // speed.
            SetAnimationSpeed();
            if (_lock) return;
            base.Move();
        }
    }
}
