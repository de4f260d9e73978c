/*
 * Keeps a reusable pool of instances of a prefab carrying a RingObjectController, so pieces are
 * switched on and off instead of created and destroyed. CreatePool or CreatePoolHD must run first;
 * each fills a new list with amountToPool inactive copies of one prefab, with the controller
 * cached in a PoolObject. GetPooledObject hands out the first inactive entry after activating it,
 * and callers release a piece by deactivating its GameObject.
 */
using UnityEngine;
using System.Collections.Generic;

public class ObjectPooler : MonoBehaviour {

    public static ObjectPooler instance;

    public List<PoolObject> pooledObjects;
    public GameObject objectToPool;
    public GameObject objectToPool_HD;
    public int amountToPool;
    public bool shouldExpand = true;

    void Awake () {
        if (instance == null)
            instance = this;
        else if (instance != this)
            Destroy(gameObject);
    }

    /// <summary>
    /// Starts a new list on each call. Copies are placed at the origin with no rotation and start
    /// inactive so GetPooledObject treats them as free. An amountToPool of 0 leaves an empty list
    /// that grows on demand.
    /// </summary>
    void CreatePool(GameObject obj)
    {
        pooledObjects = new List<PoolObject>();

        PoolObject poolObject;

        GameObject pooledObject;

        for (int i = 0; i < amountToPool; i++)
        {
            poolObject = new PoolObject();

            pooledObject = Instantiate(obj, Vector3.zero, Quaternion.identity);

            poolObject.gObj = pooledObject;
            poolObject.objController = pooledObject.GetComponent<RingObjectController > ();
            poolObject.gObj.SetActive(false);
            pooledObjects.Add(poolObject);
        }
    }

    public void CreatePool()
    {
        CreatePool (objectToPool);
    }

    public void CreatePoolHD()
    {
        CreatePool (objectToPool_HD);
    }

    public PoolObject GetPooledObject()
    {
        // A free piece is one not active in the hierarchy, so a piece whose parent is inactive
        // also counts as free. It is activated before being returned so a second call won't hand
        // it out again.
        for (int i = 0; i < pooledObjects.Count; i++)
        {
            if (!pooledObjects[i].gObj.activeInHierarchy)
            {
                pooledObjects[i].gObj.SetActive(true);
                return pooledObjects[i];
            }
        }

        // Grows by one piece when all are in use. Aspect ratios below 1.5 use the HD prefab
        // and others use the standard one. Returns null when growing is turned off.
        if (shouldExpand)
        {
            GameObject prefab;

            if (GameController.instance.deviceAspectRatio < 1.5)
                prefab = objectToPool_HD;
            else
                prefab = objectToPool;

            PoolObject po = new PoolObject ();
            GameObject pooledObject = Instantiate(prefab, Vector3.zero, Quaternion.identity);
            po.gObj = pooledObject;
            po.objController = pooledObject.GetComponent<RingObjectController> ();
            po.gObj.SetActive(true);
            pooledObjects.Add(po);
            return po;
        }
        return null;
    }
}

/// <summary>
/// Pairs a pooled GameObject with its RingObjectController, fetched once at creation so callers
/// skip GetComponent.
/// </summary>
public class PoolObject
{
    public GameObject gObj;
    public RingObjectController objController;
}
