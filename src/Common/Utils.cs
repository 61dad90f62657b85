/*
 * Static helpers for gizmo drawing, combined world bounds of a hierarchy, XZ-plane projection and
 * distance, and a search over a sorted float array.
 */
using UnityEngine;

namespace Common
{
    public static class Utils
    {
        /// <summary>
        /// Draws the twelve edges of a box reaching from center minus size to center plus size, so
        /// each side is twice size long. Zero components become 0.01 so a flat box still shows.
        /// </summary>
        public static void DrawCubeArea(Vector3 center, Vector3 size, Color color)
        {
            Gizmos.color = color;
            float _x = size.x == 0 ? 0.01f : size.x;
            float _y = size.y == 0 ? 0.01f : size.y;
            float _z = size.z == 0 ? 0.01f : size.z;

            // The first four lines run along x, the next four along y and the last four along z.
            Gizmos.DrawLine(center + new Vector3(_x, _y, _z), center + new Vector3(-_x, _y, _z));
            Gizmos.DrawLine(center + new Vector3(_x, -_y, _z), center + new Vector3(-_x, -_y, _z));
            Gizmos.DrawLine(center + new Vector3(_x, _y, -_z), center + new Vector3(-_x, _y, -_z));
            Gizmos.DrawLine(center + new Vector3(_x, -_y, -_z), center + new Vector3(-_x, -_y, -_z));            
                         
            Gizmos.DrawLine(center + new Vector3(_x, -_y, _z), center + new Vector3(_x, _y, _z));
            Gizmos.DrawLine(center + new Vector3(-_x, -_y, _z), center + new Vector3(-_x, _y, _z));
            Gizmos.DrawLine(center + new Vector3(_x, -_y, -_z), center + new Vector3(_x, _y, -_z));
            Gizmos.DrawLine(center + new Vector3(-_x, -_y, -_z), center + new Vector3(-_x, _y, -_z));
                    
            Gizmos.DrawLine(center + new Vector3(_x, _y, _z), center + new Vector3(_x, _y, -_z));
            Gizmos.DrawLine(center + new Vector3(-_x, _y, _z), center + new Vector3(-_x, _y, -_z));
            Gizmos.DrawLine(center + new Vector3(_x, -_y, _z), center + new Vector3(_x, -_y, -_z));
            Gizmos.DrawLine(center + new Vector3(-_x, -_y, _z), center + new Vector3(-_x, -_y, -_z));            
        }        
        
        public static void DrawCircleArea(Vector3 center, float radius, Color color)
        {
            Gizmos.color = color;
            // DrawSphere draws a filled sphere, not an outline.
            Gizmos.DrawSphere(center, radius);
        }
        
        public static void DrawCircleArea(float radius, Color color)
        {
            DrawCircleArea(Vector3.zero, radius, color);
        }

        public static void DrawCircleArea(float radius)
        {
            DrawCircleArea(Vector3.zero, radius, Color.red);
        }

        /// <summary>
        /// Merges the world-space renderer bounds of g and all its children, starting from the
        /// first one found. g needs at least one Renderer because rends[0] is read without a check.
        /// </summary>
        public static Bounds GetBounds(GameObject g)
        {
            var rends = g.GetComponentsInChildren<Renderer>();
            var bounds = rends[0].bounds;
            for (int i = 1; i < rends.Length; i++)
            {
                // Encapsulating both corners grows the box exactly as encapsulating the whole
                // bounds would.
                bounds.Encapsulate(rends[i].bounds.min);
                bounds.Encapsulate(rends[i].bounds.max);
            }
            return bounds;
        }

        /// <summary>
        /// Same merge as GetBounds but over colliders, so g needs at least one Collider.
        /// </summary>
        public static Bounds GetBoundsByCollider(GameObject g)
        {
            var cols = g.GetComponentsInChildren<Collider>();
            var bounds = cols[0].bounds;
            for (int i = 1; i < cols.Length; i++)
            {
                bounds.Encapsulate(cols[i].bounds.min);
                bounds.Encapsulate(cols[i].bounds.max);
            }
            return bounds;
        }

        public static Vector2 V3ToXZV2(Vector3 v)
        {
            // Drops y so distances ignore height.
            return new Vector2(v.x, v.z);
        }
        
        public static float V3ToXZV2Distance(Vector3 a, Vector3 b)
        {
            return Vector2.Distance(V3ToXZV2(a), V3ToXZV2(b));
        }

        /// <summary>
        /// Recursive search over ascending arr within [low, high]. It returns the index of an exact
        /// match; otherwise, once the range empties, it returns the final high clamped to 0. For
        /// example, {1,3,5} with key 4 narrows to low 2, high 1 and returns 1, the largest element
        /// below the key. Key 0 gives 0 and key 6 gives 2.
        /// </summary>
        public static int BinarySearch(float[] arr, int low, int high, float key)
        {
            int mid = (low + high) / 2;
            
            if (low > high)
            {
                return Mathf.Max(0, high);
            }

            if (arr[mid] == key)
            {
                return mid;
            }
            else if (arr[mid] > key)
            {
                return BinarySearch(arr, low, mid - 1, key);
            }
            else
            {
                return BinarySearch(arr, mid + 1, high, key);
            }
        }
    }
}
