/*
 * Singleton that starts and settles battles. Battle switches the player and every enemy into
 * fighting, records the enemy group, plays the director's timeline, and then raises onBattle. That
 * timeline's Result control clip calls ProcessBattleResult. CanBattleLogic reports false while the
 * director's graph is valid and playing. Awake finds the player by the "Player" tag, so that
 * object must exist when this loads.
 */
using EvnoLor.Battle;
using EvnoLor.UI;
using Lab5Games;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Playables;

namespace EvnoLor.Battle
{
    public class BattleSystem : Singleton<BattleSystem>
    {
        public PlayableDirector playableDirector;
        [HideInInspector] public PlayerController player;
        [HideInInspector] public EnemyGroup enemyGroup;

        public BetterEvent onBattle;
        
        public bool CanBattleLogic()
        {
            if (playableDirector.playableGraph.IsValid())
            {
                if (playableDirector.playableGraph.IsPlaying())
                {
                    return false;
                }
            }

            return true;
        }
        
        public void Battle(EnemyGroup enemyGroup)
        {
            // Set enemyGroup before playing, because the timeline behaviors read
            // system.enemyGroup.
            player.Fight();
            this.enemyGroup = enemyGroup;
            enemyGroup.ForEach(x => x.Fight());
            
            playableDirector.Play();
            
            onBattle.Invoke();
        }

        public void ProcessBattleResult(float characterDestroyTime)
        {
            // Only a strictly higher player level wins, so a tie is a defeat.
            if(player.Level > enemyGroup.Level)
            {
                DebugEx.Log(ELogType.Gameplay, "BattleSystem: Player victory.");

                player.DestroyFollowers(enemyGroup.Level, characterDestroyTime);
                // On victory every enemy is removed and the enemy level display drops to 0 without
                // animation.
                enemyGroup.DestroyEnemies(enemyGroup.EnemyCount, characterDestroyTime);
                player.levelDisplay.SetLevel(player.Level);
                enemyGroup.levelDisplay.SetLevel(0, animate: false);
                player.WinFight();
            }
            else
            {
                DebugEx.Log(ELogType.Gameplay, "BattleSystem: Player defeat.");

                // Example: enemy level 10, player level 4, 5 enemies. remainDiff is 6, keepCount
                // is ceil(lerp(0, 5, 0.6)) = 3, so 2 enemies are destroyed and the enemy display
                // shows 6.
                var remainDiff = enemyGroup.Level - player.Level;
                var keepCount = Mathf.CeilToInt(Mathf
                    .Lerp(0, enemyGroup.EnemyCount, (float)remainDiff / enemyGroup.Level));
                
                player.DestroyFollowers(player.FollowerCount, characterDestroyTime);
                enemyGroup.DestroyEnemies(enemyGroup.EnemyCount - keepCount, characterDestroyTime);
                player.levelDisplay.SetLevel(0, animate: false);
                enemyGroup.levelDisplay.SetLevel(remainDiff, animate: false);
                
                player.Die();
                enemyGroup.behaviorSystem.SwitchBehavior("Victory");
                UIManager.Instance.mainUI.ShowFailMenu();
            }
        }

        private void Awake()
        {
            player = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerController>();
        }
    }
}
