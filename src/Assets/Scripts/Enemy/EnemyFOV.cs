/*
 * Gives an enemy a view cone: IsTargetInSight tests players for range, angle and a clear line, and
 * a fan-shaped mesh draws the cone. Start builds the mesh with CreateMesh. Update then calls
 * RebuildMesh every refreshRate frames to shorten each edge ray that an obstacle blocks;
 * RebuildMesh does nothing until CreateMesh has set the MeshFilter.
 */
using System.Collections.Generic;
using Lab5Games;
using EvnoLor.Battle;
using UnityEngine;

namespace EvnoLor
{
    [RequireComponent(typeof(MeshFilter))]
    [RequireComponent(typeof(MeshRenderer))]
    public class EnemyFOV : MonoBehaviour
    {
        #region Parameters
        public float fovLength = 5.0f;
        public float fovAngle = 45.0f;
        /// <summary>
        /// This is a frame interval, not a per-second rate: 30 rebuilds on every thirtieth frame.
        /// Zero would make the modulo in Update throw.
        /// </summary>
        public int refreshRate = 30;

        public LayerMask obstacleLayer;
        public LayerMask targetLayer;
        #endregion

        #region Private Properties
        private MeshFilter _meshFilter;
        private List<Vector3> _vertices = new List<Vector3>();
        /// <summary>
        /// At most five hits are examined per check.
        /// </summary>
        private RaycastHit[] _inSightTargets = new RaycastHit[5];
        #endregion

        #region Private Constants
        private const int PRECISION = 15;
        #endregion

        #region Public Methods
        /// <summary>
        /// Returns false at once while BattleSystem disallows battle logic. A player counts only
        /// when it is not fighting, is visible, lies within half of fovAngle either side of forward
        /// on the horizontal plane, and has no obstacle-layer hit on the straight line to it. The
        /// first such hit returns true.
        /// </summary>
        public bool IsTargetInSight()
        {
            if (Singleton<BattleSystem>.Instance.CanBattleLogic() == false)
                return false;

            int hitCount = Physics.SphereCastNonAlloc(transform.position, fovLength, transform.forward, _inSightTargets, 0, targetLayer);
            if (hitCount > 0)
            {
                for (int i = 0; i < hitCount; i++)
                {
                    var hit = _inSightTargets[i];
                    PlayerController player = hit.collider.GetComponentInParent<PlayerController>();
                    if (player.states.onFight == false && player.states.isVisible == true)
                    {
                        Vector3 forward = this.transform.forward;
                        Vector3 direction = hit.transform.position - this.transform.position;
                        direction.y = 0.0f;
                        if (Vector3.Angle(forward, direction) < fovAngle * 0.5f)
                        {
                            Ray ray = new Ray(transform.position, direction.normalized);
                            if (Physics.Raycast(ray, direction.magnitude, obstacleLayer) == false)
                            {
                                return true;
                            }
                        }
                    }
                }
            }

            return false;
        }

        public void CreateMesh()
        {
            Mesh mesh = new Mesh();

            List<Vector3> vertices = new List<Vector3>();
            List<int> triangles = new List<int>();
            List<Vector2> uv = new List<Vector2>();

            vertices.Add(Vector3.zero);
            uv.Add(Vector2.zero);

            // With fovAngle 45, half is 22 (Mathf.RoundToInt rounds 22.5 to the even 22) and step
            // is 3, so tips sit at -22, -19 … 20 degrees: 15 tips plus the origin, joined into 14
            // triangles.
            int half = Mathf.RoundToInt(fovAngle / 2.0f);
            float step = Mathf.Clamp(fovAngle / PRECISION, 0.01f, half);
            int index = 0;

            for (float angle = -half; angle <= half; angle += step)
            {
                // angle -90~90 -> 0~180
                float radian = (angle + 90) * Mathf.Deg2Rad;

                // cos[-90,90] -> cos[0,180]
                Vector3 tip = new Vector3(Mathf.Cos(radian) * fovLength, 0, Mathf.Sin(radian) * fovLength);
                // Angle 0 lands at (0, 0, fovLength), so the fan is centred on local forward.
                vertices.Add(tip);
                uv.Add(Vector2.zero);

                // Each tip after the first closes a triangle with the origin vertex and the
                // previous tip.
                if (index > 0)
                {
                    triangles.Add(0);
                    triangles.Add(index + 1);
                    triangles.Add(index);
                }

                ++index;
            }

            mesh.vertices = vertices.ToArray();
            mesh.triangles = triangles.ToArray();
            mesh.uv = uv.ToArray();
            mesh.RecalculateNormals();

            _meshFilter = GetComponent<MeshFilter>();
            _meshFilter.mesh = mesh;
        }

        /// <summary>
        /// Only vertex positions are replaced, so the sample count must equal CreateMesh's;
        /// changing fovAngle after Start would break that match with the triangles.
        /// </summary>
        public void RebuildMesh()
        {
            if (IsMeshCreated() == false)
                return;

            _vertices.Clear();

            int half = Mathf.RoundToInt(fovAngle / 2.0f);
            float step = Mathf.Clamp(fovAngle / PRECISION, 0.01f, half);

            _vertices.Add(Vector3.zero);
            Vector3 origin = transform.TransformPoint(Vector3.zero);
            for (float angle = -half; angle <= half; angle += step)
            {
                // angle -90~90 -> 0~180
                float radian = (angle + 90) * Mathf.Deg2Rad;

                // cos[-90,90] -> cos[0,180]
                Vector3 tip = new Vector3(Mathf.Cos(radian) * fovLength, 0, Mathf.Sin(radian) * fovLength);
                // The ray uses the world direction, while the stored tip stays local for the mesh.
                Vector3 tipDir = transform.TransformDirection(tip.normalized);

                if (Physics.Raycast(new Ray(origin, tipDir), out RaycastHit hit, fovLength, obstacleLayer))
                {
                    tip = tip.normalized * hit.distance;
                }
                _vertices.Add(tip);
            }

            _meshFilter.sharedMesh.vertices = _vertices.ToArray();
        }

        private bool IsMeshCreated()
        {
            return _meshFilter != null;
        }
        #endregion

        #region MonoBehavior Function
        private void Start()
        {
            CreateMesh();
        }

        private void Update()
        {
            if (Time.frameCount % refreshRate == 0)
            {
                RebuildMesh();
            }
        }
        #endregion
    }
}
