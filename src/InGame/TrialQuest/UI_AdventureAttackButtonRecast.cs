/*
 * Decides whether an adventure attack button is ready and records each use. Create maps the recast
 * type to one of two strategies. The button calls GetRecastPercent every frame to draw its gauge,
 * and Use on click to consume a charge. RecastNone never reports ready and refuses every use.
 * RecastOncePerChara keeps, for each controller instance, a list of unit ids that have already
 * used it.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public partial class UI_AdventureAttackButton
{
    public abstract class RecastController
    {
        public static RecastController Create(QuestGenerateModel.AdventureAttack.RecastType type, int param, int interval)
        {

            switch (type)
            {
                case QuestGenerateModel.AdventureAttack.RecastType.OncePerChara:
                    return new RecastOncePerChara();
                default:
                    return new RecastNone();
            }
        }

        /// <summary>
        /// Returns 0 or 1 in the shown strategies; 1 means ready.
        /// </summary>
        public abstract float GetRecastPercent(Character chara);
        /// <summary>
        /// Returns true only when the use is accepted and recorded.
        /// </summary>
        public abstract bool Use(Character chara);

        public class RecastNone : RecastController
        {
            public override float GetRecastPercent(Character chara)
            {
                return 0.0f;
            }

            public override bool Use(Character chara)
            {
                return false;
            }
        }

        public class RecastOncePerChara : RecastController
        {
            /// <summary>
            /// Unit ids that have used this button; it only grows, so each id gets one use for the
            /// life of the controller.
            /// </summary>
            public List<System.UInt64> m_usedCharacters = new List<ulong>();

            public override float GetRecastPercent(Character chara)
            {
                // Only characters of type Player carry a unit id, so every other character reads
                // as not ready.
                Player p = chara as Player;
                if (p == null)
                {
                    return 0.0f;
                }

                System.UInt64 ucid = p.unit.UcId;
                if (m_usedCharacters.Contains(ucid))
                {
                    return 0.0f;
                }

                return 1.0f;
            }

            /// <summary>
            /// Example: the first call for UcId 42 adds 42 and returns true; later calls for 42
            /// return false, and GetRecastPercent reports 0 for it from then on.
            /// </summary>
            public override bool Use(Character chara)
            {
                Player p = chara as Player;
                if (p == null)
                {
                    return false;
                }

                System.UInt64 ucid = p.unit.UcId;
                if (m_usedCharacters.Contains(ucid))
                {
                    return false;
                }

                m_usedCharacters.Add(p.unit.UcId);
                return true;
            }
        }
    }
}
