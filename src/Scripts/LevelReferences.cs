/*
 * ScriptableObject asset that lists levels by scene name, GUID, path and build index. A level is
 * looked up by array position or by scene name. The setters are internal, so only code in the same
 * assembly can change entries from script, while the inspector edits the serialized fields.
 */
using UnityEngine;

namespace EvnoLor
{
    [CreateAssetMenu()]
    public class LevelReferences : ScriptableObject
    {
        [System.Serializable]
        public class Level
        {
            [SerializeField] private string sceneName;
            [SerializeField] private string sceneGUID;
            [SerializeField] private string path;
            [SerializeField] private int sceneBuildIndex;

            public string GUID
            {
                get { return sceneGUID; }
                internal set { sceneGUID = value; }
            }

            public string Path
            {
                get { return path; }
                internal set { path = value; }
            }

            public string SceneName
            {
                get { return sceneName; }
                internal set { sceneName = value; }
            }

            public int SceneBuildIndex
            {
                get { return sceneBuildIndex; }
                internal set { sceneBuildIndex = value; }
            }
        }
    
        [SerializeField]
        private Level[] levels = new Level[0];

        /// <summary>
        /// id is a position in the levels array, not the build index. An id outside 0 to
        /// levels.Length-1 throws IndexOutOfRangeException.
        /// </summary>
        public Level GetLevelById(int id)
        {
            return levels[id];
        }
        
        /// <summary>
        /// Linear search with an exact, case-sensitive comparison. It returns the first match, or
        /// null when no level has that name.
        /// </summary>
        public Level GetLevelByName(string name)
        {
            for (int i = 0; i < levels.Length; i++)
            {
                if (levels[i].SceneName == name)
                {
                    return levels[i];
                }
            }

            return null;
        }
    }

}
