/*
 * Defines a box around SpawnCenter for random placement and, while selected in the editor, draws
 * it through Utils.DrawCubeArea in GizmosColor.
 */
using UnityEngine;

namespace Common
{
    public class SpawnArea : MonoBehaviour
    {
        /// <summary>
        /// 随机恢复区域中心
        /// </summary>
        [Tooltip("物体随机初始化的范围")]
        public Vector3 SpawnCenter = Vector3.zero;
        /// <summary>
        /// 随机恢复区域的尺寸
        /// </summary>
        [Tooltip("物体随机初始化的范围（距离中心）")]
        public Vector3 SpawnSize = new Vector3(10, 10, 10);

        /// <summary>
        /// 在场景视图中显示的颜色
        /// </summary>
        public Color GizmosColor = Color.red;

        /// <summary>
        /// 在场景视图中画出随机恢复区域
        /// </summary>
        public void OnDrawGizmosSelected()
        {
            Utils.DrawCubeArea(SpawnCenter, SpawnSize, GizmosColor);
        }
        /// <summary>
        /// 得到一个在随机恢复区域范围中的真实世界坐标
        /// </summary>
        /// <returns></returns>
        public Vector3 GenerateRandomPosition()
        {
            // Each axis takes a uniform value in -1..1 times SpawnSize, so SpawnSize is a
            // half-extent: 10 spans -10..10. SpawnCenter is added as is, without this object's
            // Transform.
            return new Vector3(
                SpawnSize.x * (Random.value * 2 - 1),
                SpawnSize.y * (Random.value * 2 - 1),
                SpawnSize.z * (Random.value * 2 - 1)) + SpawnCenter;
        }
    }
}
