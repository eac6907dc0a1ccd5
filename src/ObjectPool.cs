/*
 * Reuses instances of one prefab. Obtain reactivates an instance that Destroy marked free and
 * inactive, or instantiates a new one when there is none, while activeCount tracks the objects
 * handed out.
 */
using System.Collections.Generic;
using UnityEngine;

public class ObjectPool : MonoBehaviour
{
    public GameObject objectPrefab;
    public int activeCount;

    List<GameObject> instances;
    Dictionary<GameObject, bool> freeObjectsDict;
    
    void Awake()
    {
        instances = new List<GameObject>();
        freeObjectsDict = new Dictionary<GameObject, bool>();
    }

    // Update is called once per frame
    void Update()
    {
		
    }

    public GameObject Obtain()
    {
        activeCount++;

        foreach (var o in instances)
        {
            // An object must be both inactive and in the free set; objects disabled by other means
            // are not handed out.
            if (!o.activeInHierarchy && freeObjectsDict.ContainsKey(o))
            {
                o.SetActive(true);
                freeObjectsDict.Remove(o);
                return o;
            }
        }

        var newObject = Instantiate(objectPrefab);
        instances.Add(newObject);
        return newObject;
    }

    public void Destroy(GameObject go)
    {
        activeCount--;
        // The clamp keeps extra Destroy calls from driving activeCount below zero.
        activeCount = Mathf.Max(activeCount, 0);
        
        go.SetActive(false);
        // Dictionary.Add throws if the same object is released twice without an Obtain in between.
        freeObjectsDict.Add(go, true);
    }

    public void Clear()
    {
        foreach (var go in instances)
        {
            if (go.activeInHierarchy)
                Destroy(go);
        }
    }
}
