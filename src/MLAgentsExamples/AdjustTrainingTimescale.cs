/*
 * Lets a person change simulation speed at runtime with the number keys: keys 1 to 9 set
 * Time.timeScale to that number, and key 0 doubles the current value. Update checks the keys each
 * frame, and GetKeyDown acts only on the frame a key goes down.
 */
using UnityEngine;

namespace MLAgentsExamples
{
    public class AdjustTrainingTimescale : MonoBehaviour
    {
        void Update()
        {
            if (Input.GetKeyDown(KeyCode.Alpha1))
                Time.timeScale = 1f;

            if (Input.GetKeyDown(KeyCode.Alpha2))
                Time.timeScale = 2f;

            if (Input.GetKeyDown(KeyCode.Alpha3))
                Time.timeScale = 3f;

            if (Input.GetKeyDown(KeyCode.Alpha4))
                Time.timeScale = 4f;

            if (Input.GetKeyDown(KeyCode.Alpha5))
                Time.timeScale = 5f;

            if (Input.GetKeyDown(KeyCode.Alpha6))
                Time.timeScale = 6f;

            if (Input.GetKeyDown(KeyCode.Alpha7))
                Time.timeScale = 7f;

            if (Input.GetKeyDown(KeyCode.Alpha8))
                Time.timeScale = 8f;

            if (Input.GetKeyDown(KeyCode.Alpha9))
                Time.timeScale = 9f;

            // Doubling compounds, so from 3 three presses give 6, 12 and 24, and nothing in this
            // method caps the result.
            if (Input.GetKeyDown(KeyCode.Alpha0))
                Time.timeScale *= 2;
        }
    }
}
