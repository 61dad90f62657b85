/*
 * Each physics step, it collects every object tagged ship, attacker or defender, other than
 * itself, that lies within safeScale, and stores the nearest one in closestObj (null if there are
 * none). The tagged objects are looked up only once in Start, so objects retagged later stay in
 * the arrays they were found in.
 */
using System.Collections.Generic;
using UnityEngine;

public class checkObstacle : MonoBehaviour
{
    public float safeScale = 10f;

    public List<GameObject> gameObjects;
    public GameObject closestObj;

    GameObject[] ships;
    GameObject[] attacks;
    GameObject[] defenders;

    // Start is called before the first frame update
    void Start()
    {
        gameObjects = new List<GameObject>();
        ships = GameObject.FindGameObjectsWithTag("ship");
        attacks = GameObject.FindGameObjectsWithTag("attacker");
        defenders = GameObject.FindGameObjectsWithTag("defender");
    }

    void FixedUpdate()
    {
        // The list and closestObj are rebuilt every step, so they only show the current step.
        gameObjects.Clear();
        closestObj = null;

        foreach (var item in ships)
        {
            // The comparison is strict, so an object exactly safeScale away is left out.
            if(item != this.gameObject && Vector3.Distance(item.transform.position, this.transform.position) < safeScale)
            {
                gameObjects.Add(item);
            }
        }
        foreach (var item in attacks)
        {
            if (item != this.gameObject && Vector3.Distance(item.transform.position, this.transform.position) < safeScale)
            {
                gameObjects.Add(item);
            }
        }
        foreach (var item in defenders)
        {
            if (item != this.gameObject && Vector3.Distance(item.transform.position, this.transform.position) < safeScale)
            {
                gameObjects.Add(item);
            }
        }

        if(gameObjects.Count != 0)
        {
            List<float> distances = new List<float>();

            for (int i = 0; i < gameObjects.Count; i++)
            {
                distances.Add(Vector3.Distance(this.transform.position, gameObjects[i].transform.position));
            }

            // On a tie, IndexOf returns the first match, which favours ships, then attackers, then
            // defenders, as they were added in that order.
            int minIndex = distances.IndexOf(Mathf.Min(distances.ToArray()));
            closestObj = gameObjects[minIndex];
        }
    }
}
