/*
 * Tracks fury for a character by turning its attack, damage-received, kill and new-piece events,
 * subscribed in the constructor, into fury applied through ApplyFury. Each handler also passes a
 * scaled copy of the amount to the character's InputController through UpdateCommmandSkill. When
 * the character is a pet, attack and damage fury is split evenly among
 * CEntityManager.Instance.OwnerHeroes instead of going to the pet. Calculate, called with the
 * frame's delta time, returns the heal queued through Heal plus the character's fury regen each
 * time the one-second timer completes. After SetStopRegenFury(true), every handler does nothing
 * and Calculate returns 0 without draining the queued heal.
 */
using System.Collections.Generic;
using JCore;
using MOBA;

public class CFuryCompoment
  {
      CCharacter m_pCharacter = null;
      JTimer m_FurryRegenTimer = new JTimer();
      /// <summary>
      /// Multiplier applied to a pet's share before it is split across heroes; at 1 the whole
      /// amount is divided among them.
      /// </summary>
      float m_fPowerFuryPetShareToHero = 1f;
      bool m_bStopRegenFury = false;

      public CFuryCompoment(CEntity entity)
      {
          Entity = entity;
          FurryRegen = 0;
          DefaultHealth = 1f;
          // The timer starts at one second, so the first regen comes after one second of
          // accumulated dt.
          m_FurryRegenTimer.SetCountDown(1f);
          // The direct cast throws when the entity is not a CCharacter. A null entity leaves
          // m_pCharacter null and skips the subscriptions.
          m_pCharacter = (CCharacter)entity;
          if (m_pCharacter != null)
          {
              m_pCharacter.OnAttack += Entity_OnAttack;
              m_pCharacter.OnReceiveDamage += Entity_OnReceiveDamage;
              m_pCharacter.OnKill += Entity_OnKill;
              m_pCharacter.OnFuryChargeNewPiece += Entity_OnFuryChargeNewPiece;
          }
      }
      public CEntity Entity { get; set; }
      public float FurryRegen { get; set; }
      public float DefaultHealth { get; set; }
      public float TotalFurryHeal { get; private set; }

      public void SetStopRegenFury(bool value)
      {
          m_bStopRegenFury = value;
      }

      //==============================================
      void Entity_OnAttack(CEntity targetEntity, EHitType type)
      {
          if (m_bStopRegenFury)
              return;
          //just applying for character
          if (m_pCharacter == null) return;
          //just apply for normal attack
          if (type != EHitType.Normal && type != EHitType.AoeNormal && type != EHitType.Combo && type != EHitType.AoeCombol) return;
          // The per-attack fury amount is read from the character's data on every attack, so stat
          // changes take effect on the next attack.
          float amoundFuryApply = m_pCharacter.GetCharacterData().GetFuryChargeForEveryAttack();

          if (m_pCharacter.IsPet())
          {
              List<CCharacter> listOwnHeroes = CEntityManager.Instance.OwnerHeroes;
              amoundFuryApply *= m_fPowerFuryPetShareToHero;
              // The amount is split evenly across heroes: a pet earning 30 with three owner heroes
              // gives each hero 10.
              amoundFuryApply /= listOwnHeroes.Count;
              for (int i = 0; i < listOwnHeroes.Count; i++)
                  listOwnHeroes[i].ApplyFury(amoundFuryApply);
          }
          else
              m_pCharacter.ApplyFury(amoundFuryApply);
          //C++ code send message to GUI:	
          CInputController pActionData = m_pCharacter.InputController;
          if (pActionData != null)
          {
              // For pets the GUI receives the per-hero share, not the pet's full amount.
              pActionData.UpdateCommmandSkill(amoundFuryApply * pActionData.ATTACK_COEFFICIENT);
          }
      }

      void Entity_OnReceiveDamage(CEntity attacker, ushort damage, EHitType hitType)
      {
          if (m_bStopRegenFury)
              return;
          //just for character
          if (m_pCharacter == null) return;
          // damage is a ushort, so this returns only on zero damage.
          if (damage <= 0) return;
          // The ratio of this hit's damage to the character's HP from its data is scaled by the
          // fury-per-HP-lost stat.
          float percentHp = damage / m_pCharacter.GetCharacterData().GetHP();
          float amoundFuryApply = percentHp * m_pCharacter.GetCharacterData().GetFuryChargeForEveryPercentHPLost();

          if (m_pCharacter.IsPet())
          {
              List<CCharacter> listOwnHeroes = CEntityManager.Instance.OwnerHeroes;
              amoundFuryApply *= m_fPowerFuryPetShareToHero;
              amoundFuryApply /= listOwnHeroes.Count;
              for (int i = 0; i < listOwnHeroes.Count; i++)
                  listOwnHeroes[i].ApplyFury(amoundFuryApply);
          }
          else
              m_pCharacter.ApplyFury(amoundFuryApply);
          //C++ code send message to GUI
          CInputController pActionData = m_pCharacter.InputController;
          if (pActionData != null)
          {
              pActionData.UpdateCommmandSkill(amoundFuryApply * pActionData.ATTACKED_COEFFICIENT);
          }
      }

      void Entity_OnKill(CEntity victimEntity)
      {
          if (m_bStopRegenFury)
              return;
          //code for client

              CCharacterController controller = m_pCharacter.UnityGameObject.GetComponent<CCharacterController>();

              if (controller != null)
              {
                  float amoudFuryApply = controller.Data.GetFuryChargeForEveryLastHit();

                  if (m_pCharacter.IsPet())
                  {
                      // A pet's last-hit fury reaches the heroes only while a campaign match is
                      // set, and it skips m_fPowerFuryPetShareToHero. Outside a campaign the pet
                      // gets nothing, but the GUI still receives the amount.
                      if (CDataManager.Instance.CampaignMatchInfo != null)
                      {
                          List<CCharacter> listOwnHeroes = CEntityManager.Instance.OwnerHeroes;
                          amoudFuryApply /= listOwnHeroes.Count;
                          for (int i = 0; i < listOwnHeroes.Count; i++)
                              listOwnHeroes[i].ApplyFury(amoudFuryApply);
                      }
                  }
                  else
                      m_pCharacter.ApplyFury(amoudFuryApply);
                  //C++ code send message to GUI
                  CInputController pActionData = m_pCharacter.InputController;
                  if (pActionData != null)
                  {
                      pActionData.UpdateCommmandSkill(amoudFuryApply * pActionData.LASTHIT_COEFFICIENT);
                  }
              }
      }

      void Entity_OnFuryChargeNewPiece(ushort udid)
      {
          if (m_bStopRegenFury)
              return;
          //code for client
          CCharacterController controller = m_pCharacter.UnityGameObject.GetComponent<CCharacterController>();
          if (controller != null)
          {
              // New-piece fury always goes to this character itself, pet or not.
              float amoudFuryApply = controller.Data.GetFuryRegenOnNewPiece();
              m_pCharacter.ApplyFury(amoudFuryApply);

              //C++ code send message to GUI
              CInputController pActionData = m_pCharacter.InputController;
              if (pActionData != null)
              {
                  pActionData.UpdateCommmandSkill(amoudFuryApply * pActionData.COMPLETE_WAVE_COEFFICIENT);
              }
          }
      }

      public float Calculate(float dt)
      {
          if (m_bStopRegenFury)
              return 0f;
          // Queued heal is drained on every call, whether or not the timer fires.
          float result = TotalFurryHeal;
          TotalFurryHeal = 0;
          m_FurryRegenTimer.Update(dt);
          if (m_FurryRegenTimer.IsJustDone())
          {
              CCharacterData data = Entity.GetEntityData() as CCharacterData;
              // Regen is re-read from the entity data on each tick rather than cached.
              FurryRegen = data.GetFuryRegen();

              //C++ code send message to GUI
              CInputController pActionData = m_pCharacter.InputController;
              if (pActionData != null)
              {
                  pActionData.UpdateCommmandSkill(data.GetFuryRegen() * pActionData.FURY_REGEN_COEFFICIENT);
              }

              result += FurryRegen;
              // The timer is re-armed for the next one-second tick.
              m_FurryRegenTimer.SetCountDown(1f);
          }
          return result;
      }

      /// <summary>
      /// The value is only queued; it reaches the result on the next Calculate.
      /// </summary>
      public void Heal(float value)
      {
          TotalFurryHeal += value;
      }
  }
