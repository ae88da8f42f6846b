/*
 * Keeps a set of inactive copies of one PooledBehaviour prefab and hands them out instead of
 * instantiating during play. allObjects is ordered so that its first activeObjects.Count entries
 * are the ones in use. Spawn takes the entry right after them, and Despawn moves the returned
 * object to the end of the list. Spawn returns null once size objects are active, and SetSize only
 * ever adds copies.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class Pool<T> where T: PooledBehaviour
{
    private T original;
    private int size;
    private List<T> allObjects;
    private List<T> activeObjects;

    private Transform parent;

	/// <summary>
	/// Creates all size copies up front, inactive and parented under _parent.
	/// </summary>
	public Pool(T _original, int _size, Transform _parent){
		original = _original;
		size = _size;

		allObjects = new List<T>();
		activeObjects = new List<T>();

		parent = _parent;

		for(int j=0;j<size;j++)
		{
			CreateNew(parent);
		}
	}

	public List<T> All{
		get{
			return allObjects;
		}
	}
	public List<T> Active{
		get{
			return activeObjects;
		}
	}
	public int Size{
		get{
			return size;
		}
	}

    public bool canSpawn
    {
        get{
            return activeObjects.Count < size;
        }
    }

    public T Spawn(Transform parent = null){
        T s = null;

        //Check for available objects left
        if(activeObjects.Count < allObjects.Count && activeObjects.Count < size)
        {
            s = GetNextExisting(parent);
        }

        if(s == null)
        {
            Debug.LogWarningFormat("Pool::Spawn could not spawn a {0}. Limit reached.", original.name);
        }

        return s;
	}

    private T GetNextExisting(Transform parent)
    {
        // Relies on allObjects keeping active items first, so the index equal to the active count
        // is the first free copy.
        int id = activeObjects.Count;

        T s = allObjects[id];
        activeObjects.Add(s);
        s.gameObject.SetActive(true);
        // The parent passed to Spawn replaces the pool parent; with the default null, the object
        // moves to the scene root.
        s.transform.SetParent(parent);
        s.OnSpawn();

        return s;
    }
	private T CreateNew(Transform parent)
    {
        T spawn = GameObject.Instantiate(original);

        allObjects.Add(spawn);

        spawn.gameObject.SetActive(false);

        spawn.transform.SetParent(parent, true);

        SetName(spawn, allObjects.Count-1);

        return spawn;
    }

	public void Despawn(T t){

        activeObjects.Remove(t);

        // Moving the object to the end keeps the free copies right after the active ones.
        allObjects.Remove(t);
        allObjects.Add(t);

        t.gameObject.SetActive(false);
        t.OnDespawn();
	}
    public void DespawnAll()
    {
        // Iterates a copy because Despawn reorders allObjects.
        List<T> temp = new List<T>(All);

        foreach(T t in temp)
            Despawn(t);
    }

	/// <summary>
	/// Names each copy as the prefab name plus its index, so a prefab named Tile gives Tile0, Tile1
	/// and so on.
	/// </summary>
	private void SetName(T spawn, int i)
    {
        spawn.name = string.Format("{0}{1}", original.name, i);
    }

    public void SetSize(int _size)
    {
        size = _size;

        //Increase size if necessary
        for(int j=allObjects.Count;j<size;j++)
        {
            CreateNew(parent);
        }
    }
}
