/*
 * Forwards contact with any object tagged ship_danger, by physical collision or by trigger entry,
 * to UnderAttack on the USVEnvController that Start fetches from area.
 */
using UnityEngine;

public class AssetMonitor : MonoBehaviour
{
    public GameObject area;
    [HideInInspector]
    public USVEnvController envController;

    void Start()
    {
        envController = area.GetComponent<USVEnvController>();
    }


    private void OnCollisionEnter(Collision col)
    {
        if (col.gameObject.CompareTag("ship_danger"))
        {
            envController.UnderAttack(col.gameObject);
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.CompareTag("ship_danger"))
        {
            envController.UnderAttack(other.gameObject);
        }
    }
}
