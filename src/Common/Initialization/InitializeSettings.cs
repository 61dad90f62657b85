/*
 * Sets up ML-Agents training when the scene wakes. It enables one shared input-control instance
 * and turns the force_reset environment parameter into a static flag that is cleared before every
 * agent step. It then clones the training area into a square spiral of copies whose count comes
 * from the env_copys parameter, or from the inspector value when that parameter is not positive.
 * GetCopyCenters supplies the same spiral both for cloning and for editor gizmos. PostAwake
 * subscribers run only after the copies exist.
 */
using System;
using System.Collections.Generic;
using Unity.MLAgents;
using UnityEngine;

namespace Common.Initialization
{
    public class InitializeSettings : MonoBehaviour
    {
        [HideInInspector] 
        public static RLInputControls InputControl;
        
        [HideInInspector] 
        public static bool ForceReset;

        EnvironmentParameters envParameters;

        public static event Action PostAwake;

        [Tooltip("训练的区域")]
        public GameObject TrainingArea;
        
        [Tooltip("多个训练区域之间的间隔")]
        public Vector3 CopyGap = new Vector3(10, 0, 10);
        public bool AutoBounds = true;
        
        [Tooltip("训练区域复制的份数")]
        public int NAgents = 1;

        private void Awake()
        {
            InputControl = new RLInputControls();
            InputControl.Enable();
            
            // Because this runs before each agent step, a true value set by the callback below
            // lasts only until the next step.
            Academy.Instance.AgentPreStep += (step) =>
            {
                ForceReset = false;
            };

            envParameters = Academy.Instance.EnvironmentParameters;
            envParameters.RegisterCallback("force_reset", (float v) =>
            {
                // Any nonzero float becomes true.
                ForceReset = Convert.ToBoolean(v);
            });
            
            CopyTrainingArea();

            PostAwake?.Invoke();
        }

        public void OnDrawGizmosSelected()
        {
            if (TrainingArea != null)
            {
                var bounds = Utils.GetBounds(TrainingArea);
                Gizmos.DrawWireCube(bounds.center, bounds.size);

                var copyCenters = GetCopyCenters(bounds);
                
                foreach (var center in copyCenters)
                {
                    Gizmos.DrawWireCube(center, bounds.size);
                }
            }
        }

        /// <summary>
        /// Returns NAgents - 1 centers on the XZ plane that walk outward in square rings around the
        /// original bounds center, one cell per copy; the list is empty when NAgents is 1 or less.
        /// </summary>
        private List<Vector3> GetCopyCenters(Bounds bounds)
        {
            List<Vector3> centers = new List<Vector3>();
            if (NAgents > 1)
            {
                Vector3 areaSize = Vector3.zero;
                if (AutoBounds)
                {
                    areaSize = bounds.size;
                }

                // With AutoBounds off, areaSize stays zero, so copies are spaced by CopyGap alone,
                // such as the default (10,0,10).
                Vector3 step = areaSize + CopyGap;
                    
                int ring = 1;
                int side = 0;
                // The walk starts at cell (0,1) on ring 1. It moves +x, then -z, then -x, then +z,
                // so ring 1 visits (0,1),(1,1),(1,0),(1,-1),(0,-1),(-1,-1),(-1,0),(-1,1). For
                // example, NAgents = 4 yields the first three of these cells.
                int[] cell = {0, 1};
                int[] direction = {1, -1, -1, 1};

                for (int i = 0; i < NAgents - 1; i++)
                {
                    // y stays at the bounds center here; CopyTrainingArea replaces it with the
                    // original's transform height.
                    centers.Add(new Vector3(cell[0] * step.x + bounds.center.x, bounds.center.y, cell[1] * step.z + bounds.center.z));
 
                    // side picks the moving axis and direction the sign. The axis turns when it
                    // reaches the ring edge, and after the fourth side the next ring starts.
                    if (Math.Abs(cell[side % 2]) == ring && side == 3)
                    {
                        side = 0;
                        ring++;
                        // Each new ring starts one cell right of its top-left corner, e.g. (-1,2)
                        // for ring 2, so its last side ends on the corner (-2,2).
                        cell = new [] {-ring + 1, ring};
                    }
                    else
                    {
                        if (Math.Abs(cell[side % 2]) == ring)
                        {
                            side = (side + 1) % 4;
                        }
                        cell[side % 2] += direction[side];
                    }
                }
            }

            return centers;
        }
        
        private void CopyTrainingArea()
        {
            if (TrainingArea != null)
            {
                // The original gets layer TrainingArea0 and each clone gets TrainingArea followed
                // by its index plus one.
                TrainingArea.layer = LayerMask.NameToLayer("TrainingArea0");
            }
            
            var num = envParameters.GetWithDefault("env_copys", 0.0f);
            // The result is floored and never below 1, e.g. env_copys 3.7 gives 3 and 0 falls back
            // to the inspector NAgents.
            NAgents = Mathf.FloorToInt(Mathf.Max(1, num > 0 ? num : NAgents));
            
            if (NAgents > 1)
            {
                if (TrainingArea == null)
                {
                    return;
                }
                var bounds = Utils.GetBounds(TrainingArea);
                var centers = GetCopyCenters(bounds);

                for (int j = 0; j < centers.Count; j++)
                {
                    var center = centers[j];
                    var pos = new Vector3(center.x, TrainingArea.transform.position.y, center.z);
                    // Clones keep the original's height and rotation and differ only in XZ
                    // position.
                    var newArea = Instantiate(TrainingArea, pos, TrainingArea.transform.rotation);
                    newArea.layer = LayerMask.NameToLayer($"TrainingArea{j + 1}");
                }
            }
        }
    }
}
