using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Reuses inactive piece objects instead of instantiating them during play.
/// </summary>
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
    /// Replaces the whole list, so pieces from a previous pool are no longer tracked.
    /// </summary>
    void CreatePool(GameObject obj)
    {
        pooledObjects = new List<PoolObject>();

        PoolObject PoolObject;

        GameObject tempObject;

        for (int i = 0; i < amountToPool; i++)
        {
            PoolObject = new PoolObject();

            tempObject = Instantiate(obj, Vector3.zero, Quaternion.identity);

            PoolObject.gObj = tempObject;
            PoolObject.objController = tempObject.GetComponent<RingObjectController > ();
            PoolObject.gObj.SetActive(false);
            pooledObjects.Add(PoolObject);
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

    /// <summary>
    /// Returns the first inactive piece, already activated, so the caller must deactivate it to
    /// return it to the pool.
    /// </summary>
    public PoolObject GetPooledObject()
    {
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
            GameObject tempObject;

            if (GameController.instance.deviceAspectRatio < 1.5)
                tempObject = objectToPool_HD;
            else
                tempObject = objectToPool;

            PoolObject po = new PoolObject ();
            GameObject temp = Instantiate(tempObject, Vector3.zero, Quaternion.identity);
            po.gObj = temp;
            po.objController = temp.GetComponent<RingObjectController> ();
            po.gObj.SetActive(true);
            pooledObjects.Add(po);
            return po;
        }
        return null;
    }
}

public class PoolObject
{
    public GameObject gObj;
    public RingObjectController objController;
}
