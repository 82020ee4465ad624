/*
 * Keeps a fixed list of inactive copies for each tagged prefab, all made in Awake, and Spawn hands
 * out the first inactive one it finds. A copy becomes free again once it is deactivated. Pools
 * never grow, and a tag that was never added throws in the dictionary lookup.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// Copies of each prefab, made once, taken out with Spawn and given back by deactivating them.
public class PoolManager : MonoBehaviour
{
    [Serializable]
    public class Pool
    {
        public string tag;
        public GameObject prefab;
        public int size;
    }

    public static PoolManager Instance;

    public List<Pool> pools;
    public Dictionary<string, List<GameObject>> poolDictionary;

    void Awake()
    {
        Instance = this;
        poolDictionary = new Dictionary<string, List<GameObject>>();

        foreach (Pool pool in pools)
        {
            List<GameObject> copies = new List<GameObject>();

            for (int i = 0; i < pool.size; i++)
            {
                GameObject copy = Instantiate(pool.prefab);
                copy.SetActive(false);
                copies.Add(copy);
            }

            // A repeated tag throws here, because Dictionary.Add rejects a key that is already
            // present.
            poolDictionary.Add(pool.tag, copies);
        }
    }

    // null when the pool has no free copy.
    public GameObject Spawn(string tag, Vector3 position, Quaternion rotation)
    {
        GameObject copy = poolDictionary[tag].Find(x => !x.activeSelf);

        if (copy == null)
            return null;

        copy.transform.position = position;
        copy.SetActive(true);
        return copy;
    }

    // At a random place in the map.
    public GameObject Spawn(string tag)
    {
        GameManager gameManager = GameManager.Instance;

        // Keeps a 7-unit margin from each map edge; for example, x bounds of 0 and 100 give
        // positions from 7 to 93.
        return Spawn(tag, new Vector3(UnityEngine.Random.Range(gameManager.min_x_position + 7f, gameManager.max_x_position - 7f), UnityEngine.Random.Range(gameManager.min_y_position + 7f, gameManager.max_y_position - 7f), 0), Quaternion.identity);
    }
}
