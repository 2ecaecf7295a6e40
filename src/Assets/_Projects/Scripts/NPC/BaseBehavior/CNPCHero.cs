using System.Collections.Generic;
using JCore;
using UnityEngine;

namespace MOBA.NPC
{
    /// <summary>
    /// The automatic fighter behind every character of a battle (CNpcController queues it first; it never ends).
    /// Every THINK_INTERVAL, while its character lives and has no living target, it selects one: the enemy that the
    /// player picked for it when that one can still be attacked, else the nearest enemy its radar sees. The choice
    /// goes through the character's action list (CHARACTER_SELECT_TARGET), as a command does; the FSM then walks to
    /// the target and attacks it. It leaves the character alone while a move ordered by the player is under way
    /// and while the character cannot attack, and it decides only for the characters simulated here (ServerObject).
    /// </summary>
    public class CNPCHero : CNPCBaseBehavior
    {
        #region CONSTANTS
        private const float THINK_INTERVAL = 0.25f;
        #endregion

        #region FIELDS
        private JTimer m_ThinkTimer = new JTimer();
        private List<CEntity> m_lsEnemies = new List<CEntity>();
        #endregion

        #region INTERFACE
        public CNPCHero(CCharacter charEntity) : base(charEntity)
        {
        }
        #endregion

        #region METHODS
        public override void OnInit()
        {
            m_ThinkTimer.SetCountDown(0.0f);
            base.OnInit();
        }

        public override void OnUpdate(float dt)
        {
            m_ThinkTimer.Update(dt);
            if (!m_ThinkTimer.IsDone())
            {
                return;
            }
            m_ThinkTimer.SetCountDown(THINK_INTERVAL);

            if (charEntity == null || !charEntity.ServerObject || !charEntity.IsAlive())
            {
                return;
            }

            if (charEntity.GetDoReceiveMoveInput() || charEntity.IsCannotAttack())
            {
                return;
            }

            CEntity currentTarget = charEntity.GetTargetEntity();
            if (charEntity.GetTargetType() != ETargetType.NULL && currentTarget != null && currentTarget.IsAlive())
            {
                return;
            }

            CEntity target = charEntity.GetTargetEntityFromUser();
            if (!IsAttackable(target))
            {
                target = FindNearestEnemy();
            }

            if (target == null)
            {
                return;
            }

            CAction action = CAction.Create(EAction.CHARACTER_SELECT_TARGET);
            action.Write(target.UDID);
            action.Write((byte)ETargetType.ENEMY);
            charEntity.AddAction(action);
        }

        private bool IsAttackable(CEntity target)
        {
            if (target == null || !target.IsAlive() || target.GetTeam() == charEntity.GetTeam() || target.IsCannotBeTargeted())
            {
                return false;
            }
            return target.UnityGameObject != null && target.UnityGameObject.activeInHierarchy;
        }

        private CEntity FindNearestEnemy()
        {
            CCharacterController controller = charEntity.CharController;
            if (controller == null || controller.RadaComponent == null)
            {
                return null;
            }

            CRadaComponent radar = controller.RadaComponent;
            EScanMode queryMode = radar.QueryMode;
            radar.QueryMode = EScanMode.AllEnemyAlive;
            radar.Query(m_lsEnemies, null);
            radar.QueryMode = queryMode;

            Vector3 position = charEntity.GetPosition();
            CEntity nearest = null;
            float nearestDistance = float.MaxValue;
            for (int i = 0; i < m_lsEnemies.Count; i++)
            {
                CEntity enemy = m_lsEnemies[i];
                if (!IsAttackable(enemy))
                {
                    continue;
                }

                Vector3 offset = enemy.GetPosition() - position;
                offset.y = 0.0f;
                float distance = offset.sqrMagnitude;
                if (distance < nearestDistance)
                {
                    nearestDistance = distance;
                    nearest = enemy;
                }
            }
            m_lsEnemies.Clear();
            return nearest;
        }
        #endregion
    }
}
