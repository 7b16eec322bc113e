/*
 * Shows at most one randomly chosen object at this spot. The first GenerateObject call
 * instantiates every prefab as an inactive child at this position. Each call hides the previous
 * pick and activates a new random one. With canBeEmpty set, one extra outcome leaves the spot
 * empty.
 */
using UnityEngine;

public class EnvironmentPosition : MonoBehaviour {

    public bool canBeEmpty;

    public GameObject[] objectPrefabs;
    private GameObject[] objects;

    private bool isInited;
    private int activeID = -1;

    public void GenerateObject()
    {
        if (!isInited)
        {
            objects = new GameObject[objectPrefabs.Length];
            for (int i = 0; i < objects.Length; i++)
            {
                objects[i] = Instantiate(objectPrefabs[i]) as GameObject;
                objects[i].transform.position = transform.position;
                objects[i].transform.parent = transform;
                objects[i].SetActive(false);
            }
            isInited = true;
        }

        if (activeID >= 0)
        {
            objects[activeID].SetActive(false);
        }

        int newID;
        if (canBeEmpty)
        {
            // The integer Range excludes its upper bound, so with 3 prefabs this yields 0 to 3,
            // and 3 means no object.
            newID = Random.Range(0, objectPrefabs.Length + 1);
        }
        else
        {
            newID = Random.Range(0, objectPrefabs.Length);
        }

        if (newID > objectPrefabs.Length - 1)
        {
            // An empty pick returns after the old object is already hidden; activeID keeps the old
            // index, which is only ever deactivated again.
            return;
        }

        objects[newID].SetActive(true);
        activeID = newID;
    }
}
