using UnityEngine;
using Unity;

/// <summary>
/// Placeholder component with an empty Update.
/// </summary>
public class ChangeLabel : MonoBehaviour
{
    // Update is called once per frame
    void Update()
    {
    }
}
