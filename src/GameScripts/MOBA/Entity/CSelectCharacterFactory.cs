/*
 * Turns one target-selector entry of a skill's data into a CNpcSelector and uses it to pick a
 * character. Create copies the entry into a case-insensitive dictionary and reads its Type. It
 * then passes the whole copy to Init, which reads the optional settings into fields. SelectUnit
 * gathers candidates around the caster into a reused list and drops the untargetable characters of
 * other teams. It then dispatches on the type: the current target, a random candidate, the crowd
 * centre, or the least or greatest value through SelectExtreme and TryMeasure. SelectPoint turns
 * that choice into a position, falling back to the caster's.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MOBA
{
    /// <summary>
    /// Makes the target selector of one entry of a skill's "Target_Selector" list (CSkillComponentData.ListTargetSelector).
    /// An entry is a JSON object (keys in any case):
    /// - "Type": an ENpcSelectorType, by name ("NearestSelector", or "Nearest") or number;
    /// - "ScanMode": an EScanMode, by name or number, seen from the caster (default AllEnemyAlive);
    /// - "Range": the greatest ground distance from the caster (default no limit);
    /// - "Stat": the EEntityDataFields compared by LowestStatSelector and HighestStatSelector;
    /// - "Radius": the size of a crowd for AtCrowdedSelector (default DEFAULT_CROWD_RADIUS).
    /// Returns null for an entry it cannot read.
    /// </summary>
    internal static class CSelectCharacterFactory
    {
        public static INpcSelector Create(Dictionary<string, object> data)
        {
            if (data == null)
            {
                return null;
            }

            // The OrdinalIgnoreCase copy is what lets "type" or "RANGE" match, and Init reads from
            // this copy, so the copy must be passed on rather than data. If data holds two keys
            // that differ only in case, this constructor throws an ArgumentException.
            Dictionary<string, object> extraData = new Dictionary<string, object>(data, StringComparer.OrdinalIgnoreCase);
            object type;
            if (!extraData.TryGetValue("Type", out type) || type == null)
            {
                Debug.LogWarning("[CSelectCharacterFactory] Create(): a target selector has no Type.");
                return null;
            }

            ENpcSelectorType eType;
            // "Nearest" fails the first parse and succeeds with "Selector" appended, while
            // "NearestSelector" succeeds at once. A number parses only when it is a defined value
            // of the enum.
            if (!CNpcSelector.TryParseEnum(type.ToString(), out eType)
                && !CNpcSelector.TryParseEnum(type.ToString() + "Selector", out eType))
            {
                Debug.LogWarning("[CSelectCharacterFactory] Create(): unknown target selector " + type + ".");
                return null;
            }

            // Settings the entry does not give keep the defaults set on the fields.
            INpcSelector selector = new CNpcSelector(eType);
            selector.Init(extraData);
            return selector;
        }
    }

    /// <summary>
    /// A target selector: among the characters in play that its scan mode keeps around the caster, the one its type
    /// asks for. None selects the caster itself; CurrentSelector the caster's current target when the scan keeps it.
    /// </summary>
    internal class CNpcSelector : INpcSelector
    {
        private const float DEFAULT_CROWD_RADIUS = 15.0f;

        private static readonly EElemental[] s_Elements = new EElemental[]
        {
            EElemental.Physical, EElemental.Fire, EElemental.Ice, EElemental.Lightning,
            EElemental.Poison, EElemental.Darkness, EElemental.Arcane, EElemental.Light
        };

        private ENpcSelectorType m_eType;
        private EScanMode m_eScanMode = EScanMode.AllEnemyAlive;
        /// <summary>
        /// float.MaxValue means no distance limit unless the entry gives "Range".
        /// </summary>
        private float m_fRange = float.MaxValue;
        private EEntityDataFields m_eStat = EEntityDataFields.None;
        private float m_fCrowdRadius = DEFAULT_CROWD_RADIUS;
        /// <summary>
        /// Cleared at the start of each SelectUnit; SelectExtreme and SelectAtCrowd read what
        /// SelectUnit left in it, so they are only meaningful during that call.
        /// </summary>
        private List<CCharacter> m_lsCandidates = new List<CCharacter>();

        public CNpcSelector(ENpcSelectorType type)
        {
            m_eType = type;
        }

        #region INpcSelector
        public void Init(Dictionary<string, object> extraData)
        {
            object value;
            // On failure, TryParseEnum leaves default(T) in the field, so the field is set back to
            // AllEnemyAlive explicitly.
            if (extraData.TryGetValue("ScanMode", out value) && value != null && !TryParseEnum(value.ToString(), out m_eScanMode))
            {
                Debug.LogWarning("[CNpcSelector] Init(): unknown scan mode " + value + ".");
                m_eScanMode = EScanMode.AllEnemyAlive;
            }

            if (extraData.TryGetValue("Range", out value) && value != null)
            {
                // Invariant culture reads "12.5" with a dot on any device locale; a string that is
                // not a number throws a FormatException here.
                m_fRange = Convert.ToSingle(value, System.Globalization.CultureInfo.InvariantCulture);
            }

            // With None, the Stat selectors measure no candidate and so select null.
            if (extraData.TryGetValue("Stat", out value) && value != null && !TryParseEnum(value.ToString(), out m_eStat))
            {
                Debug.LogWarning("[CNpcSelector] Init(): unknown stat " + value + ".");
                m_eStat = EEntityDataFields.None;
            }

            if (extraData.TryGetValue("Radius", out value) && value != null)
            {
                m_fCrowdRadius = Convert.ToSingle(value, System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        public CCharacter SelectUnit(CEntity owner)
        {
            if (owner == null)
            {
                return null;
            }

            if (m_eType == ENpcSelectorType.None)
            {
                // The caster is returned without any scan; a caster that is not a CCharacter gives
                // null.
                return owner as CCharacter;
            }

            m_lsCandidates.Clear();
            // Candidates are the characters FindTargetAOE returns around the caster's position for
            // the scan mode and range.
            CGameUtility.FindTargetAOE(owner, m_lsCandidates, null, owner.GetPosition(), m_eScanMode, m_fRange);
            // The list is walked backwards so RemoveAt does not skip the element after a removed
            // one. Untargetable characters of the caster's own team are kept; only those of other
            // teams are dropped.
            for (int i = m_lsCandidates.Count - 1; i >= 0; i--)
            {
                CCharacter candidate = m_lsCandidates[i];
                if (candidate.GetTeam() != owner.GetTeam() && candidate.IsCannotBeTargeted())
                {
                    m_lsCandidates.RemoveAt(i);
                }
            }

            // An empty list gives null for every type, including CurrentSelector.
            if (m_lsCandidates.Count == 0)
            {
                return null;
            }

            switch (m_eType)
            {
                case ENpcSelectorType.CurrentSelector:
                    {
                        // The current target counts only when it survived the scan and the filter;
                        // a target out of range gives null, with no fallback to another candidate.
                        CCharacter target = owner.GetTargetEntity() as CCharacter;
                        return m_lsCandidates.Contains(target) ? target : null;
                    }
                case ENpcSelectorType.RandomSelector:
                    return m_lsCandidates[CGameUtility.LogicalRandomInRange(0, m_lsCandidates.Count)];
                case ENpcSelectorType.AtCrowdedSelector:
                    return SelectAtCrowd();
                case ENpcSelectorType.LowestStatSelector:
                case ENpcSelectorType.LowestHPSelector:
                case ENpcSelectorType.LowestHPPercentSelector:
                case ENpcSelectorType.NearestSelector:
                case ENpcSelectorType.LowestFurySelector:
                case ENpcSelectorType.LowestDamageSelector:
                    // These types share SelectExtreme; TryMeasure picks the value compared for
                    // each type.
                    return SelectExtreme(owner, false);
                case ENpcSelectorType.HighestStatSelector:
                case ENpcSelectorType.HighestHPSelector:
                case ENpcSelectorType.HighestHPPercentSelector:
                case ENpcSelectorType.FarthestSelector:
                case ENpcSelectorType.HighestPhysicalDamageSelector:
                case ENpcSelectorType.HighestFurySelector:
                case ENpcSelectorType.HighestDamageSelector:
                    return SelectExtreme(owner, true);
                default:
                    return null;
            }
        }

        public Vector3 SelectPoint(CEntity owner)
        {
            CCharacter target = SelectUnit(owner);
            if (target != null)
            {
                return target.GetPosition();
            }
            // With no target, the point is the caster's position, or the world origin when there
            // is no caster.
            return owner != null ? owner.GetPosition() : Vector3.zero;
        }
        #endregion

        /// <summary>
        /// Reads an enum by name (any case) or by number.
        /// </summary>
        public static bool TryParseEnum<T>(string text, out T value) where T : struct
        {
            // Enum.TryParse alone accepts any number, such as "99", even when no member has it;
            // IsDefined rejects such values.
            if (Enum.TryParse<T>(text.Trim(), true, out value) && Enum.IsDefined(typeof(T), value))
            {
                return true;
            }
            value = default(T);
            return false;
        }

        /// <summary>
        /// The candidate of the least (or greatest) value of the selector's measure; the first one on a tie.
        /// </summary>
        private CCharacter SelectExtreme(CEntity owner, bool isHighest)
        {
            CCharacter result = null;
            // best is never compared before result is set, so the first measurable candidate
            // always becomes result.
            double best = 0;
            for (int i = 0; i < m_lsCandidates.Count; i++)
            {
                double value;
                if (!TryMeasure(owner, m_lsCandidates[i], out value))
                {
                    continue;
                }
                // The strict comparison keeps the earliest candidate on a tie: with values 5, 3, 3
                // and isHighest false, the second candidate wins and the third does not replace
                // it.
                if (result == null || (isHighest ? value > best : value < best))
                {
                    result = m_lsCandidates[i];
                    best = value;
                }
            }
            return result;
        }

        private bool TryMeasure(CEntity owner, CCharacter candidate, out double value)
        {
            value = 0;
            switch (m_eType)
            {
                case ENpcSelectorType.LowestStatSelector:
                case ENpcSelectorType.HighestStatSelector:
                    {
                        if (m_eStat == EEntityDataFields.None)
                        {
                            return false;
                        }
                        object stat = candidate.GetPropertyValue(m_eStat);
                        if (!(stat is IConvertible))
                        {
                            return false;
                        }
                        value = Convert.ToDouble(stat, System.Globalization.CultureInfo.InvariantCulture);
                        return true;
                    }
                case ENpcSelectorType.LowestHPSelector:
                case ENpcSelectorType.HighestHPSelector:
                    value = candidate.GetHealth();
                    return true;
                case ENpcSelectorType.LowestHPPercentSelector:
                case ENpcSelectorType.HighestHPPercentSelector:
                    value = candidate.GetHealthPercentage();
                    return true;
                case ENpcSelectorType.NearestSelector:
                case ENpcSelectorType.FarthestSelector:
                    {
                        Vector3 offset = candidate.GetPosition() - owner.GetPosition();
                        // The height is zeroed so that only ground distance counts. The squared
                        // length keeps the same order as the distance: ground offsets (3, 4) and
                        // (6, 0) give 25 and 36, so the first is nearer.
                        offset.y = 0.0f;
                        value = offset.sqrMagnitude;
                        return true;
                    }
                case ENpcSelectorType.LowestFurySelector:
                case ENpcSelectorType.HighestFurySelector:
                    value = candidate.GetFury();
                    return true;
                case ENpcSelectorType.HighestPhysicalDamageSelector:
                case ENpcSelectorType.LowestDamageSelector:
                case ENpcSelectorType.HighestDamageSelector:
                    {
                        CCharacterData data = candidate.GetCharacterData();
                        if (data == null)
                        {
                            return false;
                        }
                        if (m_eType == ENpcSelectorType.HighestPhysicalDamageSelector)
                        {
                            value = data.GetDamage(EElemental.Physical);
                            return true;
                        }
                        // Every damage selector except the physical one sums the candidate's
                        // damage over all eight elements of s_Elements.
                        for (int i = 0; i < s_Elements.Length; i++)
                        {
                            value += data.GetDamage(s_Elements[i]);
                        }
                        return true;
                    }
                default:
                    return false;
            }
        }

        /// <summary>
        /// The candidate with the most other candidates within the crowd radius; the first one on a tie.
        /// </summary>
        private CCharacter SelectAtCrowd()
        {
            CCharacter result = null;
            // Starting at -1 lets the first candidate win even when it has no neighbours; the
            // strict > keeps the first one on a tie.
            int bestCount = -1;
            float radiusSqr = m_fCrowdRadius * m_fCrowdRadius;
            for (int i = 0; i < m_lsCandidates.Count; i++)
            {
                Vector3 center = m_lsCandidates[i].GetPosition();
                int count = 0;
                // Each candidate is compared with every other one, but not with itself.
                for (int j = 0; j < m_lsCandidates.Count; j++)
                {
                    if (j == i)
                    {
                        continue;
                    }
                    Vector3 offset = m_lsCandidates[j].GetPosition() - center;
                    offset.y = 0.0f;
                    // The radius is inclusive: with a radius of 15, radiusSqr is 225, and a
                    // neighbour at ground offset (9, 12) gives 81 + 144 = 225, so it counts.
                    if (offset.sqrMagnitude <= radiusSqr)
                    {
                        count++;
                    }
                }
                if (count > bestCount)
                {
                    bestCount = count;
                    result = m_lsCandidates[i];
                }
            }
            return result;
        }
    }
}
