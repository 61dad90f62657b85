/*
 * Collects obstacles for each ObstacleCounts entry: the source object Go itself, plus clones
 * parented under this object. Obstacles is never cleared here, so each call appends again.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Common
{
    public class ObstacleGenerator : MonoBehaviour
    {
        public List<ObjectCount> ObstacleCounts = new List<ObjectCount>();
        [HideInInspector]
        public List<GameObject> Obstacles = new List<GameObject>();

        public void GenerateObstacles()
        {
            foreach (ObjectCount v in ObstacleCounts)
            {
                Obstacles.Add(v.Go);
                // Starting at 1 counts the source as the first: Count 3 gives the source plus two
                // clones, while Count 0 or 1 gives the source alone.
                for (int i=1; i < v.Count; i++)
                {
                    GameObject NewObstacle=Instantiate(v.Go, v.Go.transform.position, v.Go.transform.rotation);
                    NewObstacle.transform.parent = transform;
                    Obstacles.Add(NewObstacle);
                }
            }
        }
    }
}
