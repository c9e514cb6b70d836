using System.Collections.Generic;
using MonsterLove.Collections;
using UnityEngine;

/// <summary>
/// Pools of effect copies by prefab. A spawned copy stays taken until it goes inactive (its effect
/// is over); then it is released and spawned again.
/// </summary>
public static class PoolManager
{
    private static Dictionary<GameObject, List<ObjectPoolContainer<GameObject>>> pools =
        new Dictionary<GameObject, List<ObjectPoolContainer<GameObject>>>();

    /// <summary>
    /// Makes a fresh pool of inactive copies (a level's copies go with its scene).
    /// </summary>
    public static void WarmPool(GameObject prefab, int size)
    {
        var pool = new List<ObjectPoolContainer<GameObject>>();
        for (int i = 0; i < size; i++)
            pool.Add(CreateContainer(prefab));
        pools[prefab] = pool;
    }

    public static GameObject SpawnObject(GameObject prefab, Vector3 position, Quaternion rotation)
    {
        var pool = pools[prefab];
        foreach (var c in pool)
            if (c.Used && !c.Item.activeSelf)
                c.Release();
        var container = pool.Find(c => !c.Used);
        if (container == null)
        {
            container = CreateContainer(prefab);
            pool.Add(container);
        }
        container.Consume();
        container.Item.transform.position = position;
        container.Item.transform.rotation = rotation;
        container.Item.SetActive(true);
        return container.Item;
    }

    private static ObjectPoolContainer<GameObject> CreateContainer(GameObject prefab)
    {
        var container = new ObjectPoolContainer<GameObject>();
        container.Item = Object.Instantiate(prefab);
        container.Item.SetActive(false);
        return container;
    }
}
