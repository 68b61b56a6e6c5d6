/*
 * Timeline behavior that moves battle characters according to the clip's control type. Result
 * clips call ProcessBattleResult on play, passing the clip length as the destroy time. Rush clips
 * record follower and enemy positions on play, then each frame interpolate them toward the player
 * with an ease-out curve over the clip's duration. Fight clips send every agent to a random point
 * near the player each frame. BattleControlClip.CreatePlayable fills in start, end, system and
 * controls.
 */
using System;
using data;
using Lab5Games;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace EvnoLor.Battle
{
    public class BattleControlBehavior : PlayableBehaviour
    {
        public double start { get; set; }

        public double end { get; set; }

        public BattleSystem system { get; set; }

        public EBattleControls controls { get; set; }
        
        /// <summary>
        /// Start positions recorded when a Rush clip begins, in the same order as Followers and
        /// Enemies. The per-frame lerp indexes them assuming the counts have not changed since
        /// then.
        /// </summary>
        private System.Collections.Generic.List<Vector3> startFollowers;
        private System.Collections.Generic.List<Vector3> startEnemies;

        public override void OnBehaviourPlay(Playable playable, FrameData info)
        {
            if (system == null)
                return;
            if (system.player == null || system.enemyGroup == null)
                return;
            if (controls == EBattleControls.Result)
            {
                // For example, a clip from 2.0 s to 3.5 s gives a destroy time of 1.5 s.
                float characterDestroyTime = (float)(end - start);
                system.ProcessBattleResult(characterDestroyTime);
            }
            else if (controls == EBattleControls.Rush)
            {
                var player = system.player;
                var enemies = system.enemyGroup;
                
                startFollowers = new System.Collections.Generic.List<Vector3>(player.FollowerCount);
                startEnemies = new System.Collections.Generic.List<Vector3>(enemies.EnemyCount);
                for (int i = 0; i < player.FollowerCount; i++) startFollowers.Add(player.Followers[i].transform.position);
                for (int i = 0; i < enemies.EnemyCount; i++) startEnemies.Add(enemies.Enemies[i].transform.position);
            }
        }
        
        public override void ProcessFrame(Playable playable, FrameData info, object playerData)
        {
            if (controls == EBattleControls.Rush)
            {
                ProcessRushBehavior(playable);
            }
            else if (controls == EBattleControls.Fight)
            {
                ProcessRunningBehavior(playable);
            }
        }

        private void ProcessRushBehavior(Playable playable)
        {
            if (system == null || system.player == null || system.enemyGroup == null) return;
            
            var timePassed = playable.GetTime();
            var duration = end - start;
            // The playable's local time runs from the clip start. For example, 0.75 s into a 1.5 s
            // clip gives t = 0.5, and the clamp pins overshoot to 1.
            float t = Mathf.Clamp01((float)(timePassed / duration));

            var player = system.player;
            var enemies = system.enemyGroup;

            float easedT = Easing.Function(EEaseTypes.EaseOutCubic).Invoke(t);
            
            // The target is the player's current position, read each frame, so the end point moves
            // with the player.
            Vector3 targetPos = player.transform.position;

            for (int i = 0; i < player.FollowerCount; i++)
            {
                // At eased t = 1 every follower and enemy stands exactly on the player position.
                player.Followers[i].transform.position = Vector3.Lerp(startFollowers[i], targetPos, easedT);
            }

            for (int i = 0; i < enemies.EnemyCount; i++)
            {
                enemies.Enemies[i].transform.position = Vector3.Lerp(startEnemies[i], targetPos, easedT);
            }
        }

        private void ProcessRunningBehavior(Playable playable)
        {
            if (system == null) return;
            if (system.player == null || system.enemyGroup == null)
                return;
                
            var player = system.player;
            var enemies = system.enemyGroup;

            Vector3 destination = player.transform.position;

            // A fresh random offset of up to ±1 on x and z is drawn per character every frame, so
            // destinations jitter around the player rather than stacking on one point.
            player.ForEach(x => x.Agent
                .SetDestination(destination + new Vector3(UnityEngine.Random.Range(-1f,1f), 0, UnityEngine.Random.Range(-1f,1f))));
            enemies.ForEach(x => x.Agent
                .SetDestination(destination + new Vector3(UnityEngine.Random.Range(-1f,1f), 0, UnityEngine.Random.Range(-1f,1f))));
        }
    }
}
