/*
 * Makes this object trail Target each LateUpdate, easing toward a point behind and above it and
 * turning toward a spot over it. Input callbacks registered in Awake adjust the orbit angle,
 * height and distance fields that LateUpdate reads, so changes show as smooth motion rather than
 * jumps.
 */
using UnityEngine;

namespace Common
{
    public class SmoothCamera : MonoBehaviour
    {
        /// <summary>
        /// 聚焦物体
        /// </summary>
        public Transform Target;

        /// <summary>
        /// 离物体的距离
        /// </summary>
        [Tooltip("离物体的距离")]
        public float Distance = 10; 
        /// <summary>
        /// 垂直距离
        /// </summary>
        [Tooltip("垂直距离")]
        public float Height = 2.5f;
        /// <summary>
        /// 垂直移动的速率
        /// </summary>
        [Tooltip("垂直移动的速率")]
        public float HeightDelta = 0.1f;
        /// <summary>
        /// 水平方向的角度
        /// </summary>
        private float HorizontalOffset;
        /// <summary>
        /// 当旋转镜头时各物体之间移动的速率
        /// </summary>
        [Tooltip("当旋转镜头时各物体之间移动的速率")]
        public float MoveSmooth = 10;
        /// <summary>
        /// 鼠标水平旋转镜头的速率
        /// </summary>
        [Tooltip("鼠标水平旋转镜头的速率")]
        public float HorizontalOffsetDelta = 0.1f;
        /// <summary>
        /// 镜头旋转的速率
        /// </summary>
        [Tooltip("镜头旋转的速率")]
        public float RotationSmooth = 10;

        /// <summary>
        /// 聚焦物体的上下偏移
        /// </summary>
        [Tooltip("聚焦物体的上下偏移")]
        public float LookAtUpOffset = 1.25f;
        /// <summary>
        /// 聚焦物体的前后偏移
        /// </summary>
        [Tooltip("聚焦物体的前后偏移")]
        public float LookAtForwardOffset = 0;

        /// <summary>
        /// 旋转镜头（是否开启）
        /// </summary>
        private bool RotationModifierEnabled;
        /// <summary>
        /// Unity输入系统引用
        /// </summary>
        private RLInputControls InputControl;

        private void Awake()
        {
            // The controls are created here and disabled when the object is destroyed.
            InputControl = new RLInputControls();
            InputControl.Enable();

            // The flag is set on performed and cleared on canceled, and the Rotation handler below
            // only acts while it is set.
            InputControl.SmoothCamera.RotationModifier.performed += _ =>
            {
                RotationModifierEnabled = true;
            };
            InputControl.SmoothCamera.RotationModifier.canceled += _ =>
            {
                RotationModifierEnabled = false;
            };

            InputControl.SmoothCamera.Rotation.performed += r =>
            {
                if (RotationModifierEnabled)
                {
                    // Input X turns the orbit angle in degrees, and input Y moves the height the
                    // opposite way: y=5 with HeightDelta 0.1 lowers Height by 0.5, kept within
                    // -10..10.
                    HorizontalOffset += r.ReadValue<Vector2>()[0] * HorizontalOffsetDelta;
                    Height += -r.ReadValue<Vector2>()[1] * HeightDelta;
                    Height = Mathf.Clamp(Height, -10, 10);
                }
            };
            InputControl.SmoothCamera.Distance.performed += r =>
            {
                float v = r.ReadValue<float>();
                Distance += v;
                // A floor of 2 keeps the camera off the target: a Distance of 3 with input -5
                // becomes 2.
                Distance = Mathf.Max(2, Distance);
            };
        }

        private void OnDestroy()
        {
            InputControl.Disable();
        }

        private void LateUpdate()
        {

            // The goal sits Distance units behind the target's facing, turned HorizontalOffset
            // degrees about world up, then raised by Height.
            Vector3 wantedPos = Target.position + Quaternion.AngleAxis(HorizontalOffset, Vector3.up) * Target.forward * -Distance + Vector3.up * Height;

            // Moving a rate times deltaTime of the way eases toward the goal; at MoveSmooth 10 and
            // 60 fps each frame covers about a sixth of the gap.
            transform.position = Vector3.Slerp(transform.position, wantedPos, MoveSmooth * Time.deltaTime);

            Vector3 lookAtPos = Target.position + Vector3.up * LookAtUpOffset + Target.forward * LookAtForwardOffset;
            // LookAt only computes the desired rotation; the current one is restored so the turn
            // can be eased below.
            Quaternion current = transform.rotation;
            transform.LookAt(lookAtPos);
            Quaternion dest = transform.rotation;
            transform.rotation = current;

            transform.rotation = Quaternion.Slerp(transform.rotation, dest, RotationSmooth * Time.deltaTime);
        }
    }
}
