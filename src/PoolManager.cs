using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps a fixed number of copies of each pooled prefab. Every copy is made active once when it is
/// created, which runs its first OnEnable, and then put away until it is spawned.
/// </summary>
public class PoolManager : MonoBehaviour
{
    public static PoolManager Instance;

    [System.Serializable]
    public class Pool
    {
        public string tag;
        public GameObject prefab;
        public int size;
    }

    public List<Pool> pools = new List<Pool>();

    public List<Transform> activeHealthPotionsList = new List<Transform>();
    public List<Transform> activeStaminaPotionsList = new List<Transform>();
    public List<Transform> activeCratesList = new List<Transform>();

    Dictionary<string, List<GameObject>> poolDictionary = new Dictionary<string, List<GameObject>>();
    Dictionary<GameObject, string> tagOfObject = new Dictionary<GameObject, string>();

    private void Awake()
    {
        Instance = this;

        foreach (Pool pool in pools)
        {
            List<GameObject> objects = new List<GameObject>();
            for (int i = 0; i < pool.size; i++)
            {
                GameObject obj = Instantiate(pool.prefab);
                obj.SetActive(false);
                obj.transform.SetParent(transform);
                objects.Add(obj);
                tagOfObject[obj] = pool.tag;
            }
            poolDictionary[pool.tag] = objects;
        }
    }

    /// <summary>
    /// Activates a free copy at the given place, or returns null when every copy is out.
    /// </summary>
    public GameObject Spawn(string tag, Vector3 position, Quaternion rotation)
    {
        foreach (GameObject obj in poolDictionary[tag])
        {
            if (!obj.activeSelf)
            {
                obj.transform.position = position;
                obj.transform.rotation = rotation;
                obj.SetActive(true);

                List<Transform> activeList = GetActiveList(tag);
                if (activeList != null) activeList.Add(obj.transform);
                return obj;
            }
        }
        return null;
    }

    public void Despawn(GameObject obj)
    {
        obj.SetActive(false);
        obj.transform.SetParent(transform);

        List<Transform> activeList = GetActiveList(tagOfObject[obj]);
        if (activeList != null) activeList.Remove(obj.transform);
    }

    List<Transform> GetActiveList(string tag)
    {
        switch (tag)
        {
            case "HealthPotion": return activeHealthPotionsList;
            case "StaminaPotion": return activeStaminaPotionsList;
            case "Crate": return activeCratesList;
            default: return null;
        }
    }
}
