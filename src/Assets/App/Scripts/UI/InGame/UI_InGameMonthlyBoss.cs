/*
 * Shows raid boss HP gauges for a monthly boss quest. Setup and OnStageChange count raid bosses in
 * the stage's enemy list. One boss selects a single gauge (Normal), more than one selects a
 * multi-slider gauge (Any). In Normal mode a single target is taken from the first spawned boss
 * and then from whichever boss was damaged last. In Any mode spawned bosses are queued in
 * m_TargetList and matched by index to child sliders, which are tinted from each enemy's color
 * code. Update copies HpRate into the sliders every frame, and m_checkRaidBoss switches the
 * raid-boss filter on or off.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.App.Scripts.UI.InGame
{
    /// <summary>
    /// 月例ボスクエスト用のイベントリスナー
    /// </summary>
    public class UI_InGameMonthlyBoss : QuestTypeEventListener
    {
        /// <summary>
        /// ゲージの表示モード
        /// </summary>
        protected enum GaugeType
        {
            /// <summary>通常</summary>
            Normal,

            /// <summary>ANY</summary>
            Any
        }

        /// <summary>
        /// UI全体の親
        /// </summary>
        [SerializeField]
        protected Transform rootObj;

        /// <summary>
        /// レイドボスHPゲージ
        /// </summary>
        [SerializeField]
        protected UISlider m_hpBar;

        /// <summary>
        /// レイドボスのレベル表示
        /// </summary>
        [SerializeField]
        protected UILabel m_nameLabel;

        /// <summary>
        /// レイドボスHPゲージ(ANY機能用)
        /// </summary>
        [SerializeField]
        protected UISlider m_AnyHpbar;

        /// <summary>
        /// レイドボスのレベル表示(ANY機能用)
        /// </summary>
        [SerializeField]
        protected UILabel m_AnyNameLabel;

        /// <summary>
        /// 通常時用のHPゲージ
        /// </summary>
        [SerializeField]
        protected GameObject m_NormalGauge;

        /// <summary>
        /// 2体ボス時用のHPゲージ
        /// </summary>
        [SerializeField]
        protected GameObject m_DoubleGauge;

        /// <summary>
        /// ターゲットのキャラクター
        /// </summary>
        private Character m_target;

        /// <summary>
        /// ダーティフラグ
        /// </summary>
        private bool m_dirty = false;

        /// <summary>
        /// Hpゲージの表示用を取得
        /// </summary>
        private GaugeType m_GaugeType = GaugeType.Normal;

        /// <summary>
        /// UI表示時のレベル表示をされたか
        /// </summary>
        private bool IsSetLevel = false;

        /// <summary>
        /// ANY用のHPバー取得用
        /// </summary>
        private UISlider[] m_AnyHpBars;

        /// <summary>
        /// ボスのHPバーの取得用リスト
        /// </summary>
        private List<Character> m_TargetList = new List<Character>();

        /// <summary>
        /// 生成パラメータ
        /// </summary>
        private QuestGenerateModel.Param m_GenerateParam = null;

        /// <summary>
        /// ボスのHPバーの色用
        /// </summary>
        private List<string> m_ColorList = new List<string>();

        /// <summary>
        /// ボス判定のチェックor無視
        /// </summary>
        private bool m_checkRaidBoss = true;

        /// <summary>
        /// ボスの判定を行うか
        /// </summary>
        public void SetCheckRaidBoss(bool val)
        {
            m_checkRaidBoss = val;
        }

        /// <summary>
        /// Needs at least one stage in generate.stageDatas, because the first one decides the gauge
        /// mode before both gauge objects and the labels are hidden.
        /// </summary>
        public override void Setup( QuestGenerateModel.Param generate )
        {
            m_GenerateParam = generate;

            SetUpHpGaugeType( generate.stageDatas[ 0 ] );

            SetHpGauge( false, false );

            m_hpBar.gameObject.SetActive(false);
            m_nameLabel.gameObject.SetActive(false);

            if( m_AnyHpbar != null )
            {
                m_AnyHpbar.gameObject.SetActive( false );
            }
        }

        /// <summary>
        /// Hpゲージの表示ステータスセットアップ
        /// </summary>
        /// <param name="stage">ステージ情報</param>
        public virtual void SetUpHpGaugeType( QuestGenerateModel.Stage stage )
        {
            if( stage == null )
            {
                m_GaugeType = GaugeType.Normal;
                return;
            } 
            
            // 敵情報リスト
            var enemies = stage.stageEnemies;

            // 初期化
            if (enemies != null)
            {
                //  生成情報のボスの数を数える
                int bossCount = 0;

                // A null enemy list leaves m_GaugeType at its previous value instead of resetting
                // it.
                for (int j = 0; j < enemies.Count; j++)
                {
                    //ボスかどうか
                    if (!enemies[j].IsRaidBoss()) continue;
                    bossCount++;
                }

                // A stage with no raid bosses counts as one, so it stays Normal. Example: 0 → 1 →
                // Normal, 1 → Normal, 2 → Any.
                bossCount = bossCount <= 0 ? 1 : bossCount;

                // ここでボスの数によって表示ステータスを変更
                m_GaugeType = bossCount == 1 ? GaugeType.Normal : GaugeType.Any;
            }

            // ANYモードで、HPバーの取得を行っていない場合
            if(m_GaugeType == GaugeType.Any 
                && m_AnyHpBars == null)
            {
                // Fetched once and reused on later stages. GetComponentsInChildren also returns
                // the UISlider on m_AnyHpbar itself, so that slider takes index 0.
                m_AnyHpBars = m_AnyHpbar.gameObject.GetComponentsInChildren<UISlider>(true);
            }
        }

        /// <summary>
        /// パラメータの初期化
        /// </summary>
        protected void InitParamater()
        {
            // Clearing the target lets the next spawned boss take the Normal gauge. Emptying both
            // lists restarts Any-mode slot numbering at 0.
            m_target = null;

            for (int i = 0; i < m_TargetList.Count; i++)
            {
                m_TargetList[i] = null;
            }
            for (int i = 0; i < m_ColorList.Count; i++)
            {
                m_ColorList[i] = null;
            }

            m_TargetList.Clear();
            m_ColorList.Clear();
        }

        public override void OnHandnessTypeChanged( InGameEventChangeHandednessType ev )
        {
            var v = rootObj.localPosition;
            // The whole UI shifts 33 units right for left-handed layout and 33 left otherwise.
            v.x = ev.IsLeft ? 33 : -33;
            rootObj.localPosition = v;
        }

        public override void OnStageChange( QuestGenerateModel.Stage stage )
        {
            // The reset has to come before the mode is recomputed, so the new stage's bosses fill
            // slots from index 0.
            InitParamater();

            SetUpHpGaugeType( stage );
        }

        public override void OnPopedEnemy(Character enemy)
        {
            if (!enemy.IsEnemy())
            {
                return;
            }

            // With the check off, every enemy passing IsEnemy is treated as a boss.
            if (m_checkRaidBoss)
            {
                if (!Singleton<CharacterManager>.I.IsRaidBoss(enemy)) return;
            }

            // 通常モードの場合
            if(m_GaugeType == GaugeType.Normal)
            {
                //2体目以降の進入を防ぐ
                if (m_target != null) return;
                if( m_target == enemy )return;

                m_target = enemy;
                m_dirty = true;

                // Shows the single gauge and hides the double gauge.
                SetHpGauge(true);
            }
            else
            {
                // The list position becomes the slider index. For example, the third boss spawned
                // drives m_AnyHpBars[2].
                m_TargetList.Add( enemy );

                SetHpGauge(false, true);
            }

            Monster m = enemy as Monster;
            if( m == null )
            {
                return;
            }

            // レベルを設定していない場合設定しいる
            if (!IsSetLevel)
            {
                // The level is taken from the first Monster that has stage data and is never set
                // again, because IsSetLevel is not cleared here. Returning here also skips the
                // colour step for this enemy.
                if (m.stageEnemyData == null)
                {
                    return;
                }

                m_nameLabel.text = string.Format("Lv.{0}", m.stageEnemyData.param.level);
                if( m_AnyNameLabel != null)
                {
                    m_AnyNameLabel.text = string.Format("Lv.{0}", m.stageEnemyData.param.level);
                }
                IsSetLevel = true;
            }
            

            // 色設定
            if( m.stageEnemyData != null && !string.IsNullOrEmpty( m.stageEnemyData.data.colorCode ) )
            {
                // Colours are appended in spawn order, and colour i tints slider i.
                m_ColorList.Add( m.stageEnemyData.data.colorCode );
            }


            // Every stored colour is reapplied on each spawn, up to the number of sliders. A
            // string that Util.TryStringToColor cannot parse leaves that slider's colour
            // unchanged.
            if (m_ColorList.Count > 0 && m_AnyHpBars != null)
            {
                for (int i = 0; i < m_ColorList.Count; i++)
                {
                    if (m_AnyHpBars.Length <= i)
                    {
                        break;
                    }

                    Color color;
                    if (Util.TryStringToColor(m_ColorList[i], out color))
                    {
                        m_AnyHpBars[i].foregroundWidget.color = color;
                    }
                }
            }

        }

        /// <summary>
        /// Hpゲージ表示のActive判定
        /// </summary>
        /// <param name="isNormalActive"></param>
        /// <param name="isAnyActive"></param>
        protected void SetHpGauge(bool isNormalActive, bool isAnyActive = false)
        {
            // The null checks let either gauge object be left unassigned.
            if (m_NormalGauge != null)
            {
                m_NormalGauge.SetActive(isNormalActive);
            }
            if (m_DoubleGauge != null)
            {
                m_DoubleGauge.SetActive(isAnyActive);
            }
        }

        public override void OnCharacterDamaged(Character character, DamageData damage, int damageValue)
        {
            // ANYの場合は、終了
            if (m_GaugeType == GaugeType.Any)
            {
                // Any mode tracks every boss in its list, so damage never retargets it.
                return;
            }

            if( !character.IsEnemy() )
            {
                return;
            }

            if (m_checkRaidBoss)
            {
                if (!Singleton<CharacterManager>.I.IsRaidBoss(character)) return;
            }

            // すでに選択ずみの場合
            if( m_target == character )
            {
                return;
            }

            // In Normal mode the gauge switches to the raid boss that was damaged last. The dirty
            // flag makes Update refresh the level label once.
            m_target = character;
            m_dirty = true;
        }

        public void Update()
        {
            // 単体通常モード
            if( m_GaugeType == GaugeType.Normal )
            {
                // The bar and label are visible only while a target exists.
                bool isExist = m_target != null;
                m_hpBar.gameObject.SetActive(isExist);
                m_nameLabel.gameObject.SetActive(isExist);

                if( m_target == null )
                {
                    return;
                }
                // Written every frame so the bar follows HP continuously, while the label text is
                // written only when m_dirty is set.
                m_hpBar.value = m_target.HpRate;

                if( !m_dirty )
                {
                    return;
                }
                m_dirty = false;

                InGameManager.Enemy enemy = m_target.stageEnemyData;
                if( enemy == null )
                {
                    return;
                }
                m_nameLabel.text = string.Format("Lv.{0}", enemy.param.level);
            }
            else
            {
                bool isExist = false;

                // Null entries are skipped, and targets beyond the slider count are dropped. The
                // gauge is shown if at least one target has a slider.
                for( int i = 0; i < m_TargetList.Count; i++ )
                {
                    if (m_TargetList[i] == null)
                    {
                        continue;
                    }

                    if( m_AnyHpBars.Length <= i )
                    {
                        break;
                    }

                    m_AnyHpBars[i].value = m_TargetList[i].HpRate;

                    isExist = true;
                }

                m_AnyHpbar.gameObject.SetActive(isExist);
                // The level label is the Normal-mode one, shown or hidden together with the Any
                // gauge.
                m_nameLabel.gameObject.SetActive(isExist);
            }
        }

        public override void OnUpdateTime()
        {
            // Counts the quest's remaining time down by the 3D frame delta on each call.
            Singleton<InGameManager>.I.QuestGameRestTime -= Singleton<TimeManager>.I.DeltaTime3D;
        }
    }
}
