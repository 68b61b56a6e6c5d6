/*
 * Manages the enemies found among its children. Init sorts them by Priority, initializes each one,
 * disables the group's NavMeshAgent, starts its behavior system and shows its level display. The
 * behavior system is ticked every frame, and DestroyEnemies removes enemies from the end of the
 * sorted list.
 */
using Lab5Games;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

namespace EvnoLor
{
    public class EnemyGroup : MonoBehaviour
    {
        #region Public Properties
        public System.Action<EnemyGroup> OnFightFinish;

        public int Level { get { return _level; } }
        public List<EnemyController> Enemies { get { return _enemies; } }
        public int EnemyCount { get { return _enemies.Count; } }
        public NavMeshAgent Agent { get { return _agent; } }
        #endregion

        #region Private Properties
        [SerializeField]
        private int _level;
        public Behaviors.BehaviorSystem behaviorSystem;
        public UI.CharacterLevelDisplay levelDisplay;

        private NavMeshAgent _agent;
        private List<EnemyController> _enemies;
        #endregion

        #region Public Methods
        public void Init()
        {
            SetupEnemies();
            SetupAgent();
            SetupBehavior();

            levelDisplay.Show();
            levelDisplay.SetLevel(this.Level, false);
        }

        private void SetupEnemies()
        {
            _enemies = new List<EnemyController>(GetComponentsInChildren<EnemyController>());
            // The sort is ascending by Priority, so the highest values end up last and are the
            // first removed by DestroyEnemies.
            _enemies.Sort((a, b) =>
            {
                return a.Priority.CompareTo(b.Priority);
            });

            ForEach(enemy => enemy.Init());
        }

        private void SetupAgent()
        {
            _agent = GetComponent<NavMeshAgent>();
            _agent.enabled = false;
        }

        private void SetupBehavior()
        {
            behaviorSystem.Init();
        }

        public void ForEach(EnemyAction action)
        {
            for (int i = 0; i < _enemies.Count; i++)
            {
                action(_enemies[i]);
            }
        }

        /// <summary>
        /// Kills and removes count enemies from the end of the list, passing characterDestroyTime
        /// to each Die, where a negative value leaves the object in the scene. A count of zero or
        /// less does nothing.
        /// </summary>
        public void DestroyEnemies(int count, float characterDestroyTime)
        {
            while (count > 0)
            {
                count--;

                int lastIndex = _enemies.Count - 1;

                _enemies[lastIndex].Die(characterDestroyTime);
                _enemies.RemoveAt(lastIndex);
            }
        }
        #endregion

        #region MonoBehaviour Functions
        private void Update()
        {
            behaviorSystem.Tick(Time.deltaTime);
        }

        /// <summary>
        /// Whenever the group is disabled, its level display is passed to Destroy.
        /// </summary>
        void OnDisable()
        {
            Destroy(levelDisplay);
        }
        #endregion
    }
}
