/*
 * Declares a MonoBehaviour with no fields or behaviour of its own.
 */
using Lab5Games.Task;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace EvnoLor
{
    public class LevelLoader : MonoBehaviour
    {
        
    }
}
