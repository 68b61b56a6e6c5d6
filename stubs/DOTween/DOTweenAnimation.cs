// Stand-in for DOTween Pro's DOTweenAnimation (DG.Tweening): nothing is animated; it records what was asked.
using UnityEngine;

namespace DG.Tweening
{
    public class DOTweenAnimation : MonoBehaviour
    {
        /// <summary>How many times the tween was asked to play (DOPlay or DORestart).</summary>
        public int playCount;

        public void DOPlay() => playCount++;
        public void DORestart() => playCount++;
    }
}
