/*
 * Keeps a queue of pre-built tile objects for reuse. Awake builds 50 zero-sized copies of the
 * prefab under the scene object named TileObjectPool. TakeFromPool reparents one into the caller's
 * transform. BackToPool shrinks an object again and re-queues it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TileObjectPool : MonoBehaviour
{
	public static TileObjectPool instance;
	
    public GameObject prefab;

    int size = 50;

    Queue<GameObject> pool = new Queue<GameObject>();
	Transform tileObjectPool;

    void Awake()
    {
		instance = this;
		tileObjectPool = GameObject.Find("TileObjectPool").GetComponent<Transform>();
        for(int i = 0; i < size; i++)
        {
        	GameObject go = Instantiate(prefab);
        	(go.transform as RectTransform).sizeDelta = PublicInfo.zeroSizeDelta;
        	go.transform.SetParent(tileObjectPool, false);
        	pool.Enqueue(go);
        }
    }

    public GameObject TakeFromPool(Transform parent)
    {
    	lock (pool) 
    	{
	    	// Queue.Dequeue throws once all 50 objects are taken.
	    	GameObject go = pool.Dequeue();
            go.transform.SetParent(parent.transform, false);
            return go;
        }
    }

    public void BackToPool(GameObject go)
    {
    	lock (pool)
        {
			(go.transform as RectTransform).sizeDelta = PublicInfo.zeroSizeDelta;
            pool.Enqueue(go);
        }
    }
}
