/*
 * Adapts Bolt networking to Unity. BoltPrefabPool finds each prefab by id in Bolt's prefab
 * database, creates a new copy with its BoltEntity enabled, and destroys objects outright.
 * ShutupWriter sends only info messages to the Unity console.
 */
using UnityEngine;

public class BoltPrefabPool : Bolt.IPrefabPool
{
    public GameObject LoadPrefab(Bolt.PrefabId prefabId)
    {
        return Bolt.PrefabDatabase.Find(prefabId);
    }

    public GameObject Instantiate(Bolt.PrefabId prefabId, Vector3 position, Quaternion rotation)
    {
        var go = Object.Instantiate(LoadPrefab(prefabId), position, rotation);

        go.GetComponent<BoltEntity>().enabled = true;

        return go;
    }

    public void Destroy(GameObject gameObject)
    {
        Object.Destroy(gameObject);
    }
}

public class ShutupWriter : BoltLog.IWriter
{
    public void Dispose()
    {

    }

    public void Info(string message)
    {
        // Info messages that start with "Raising" are dropped, as are all debug, warning and error
        // messages.
        if (!message.StartsWith("Raising"))
            UnityEngine.Debug.Log(message);
    }

    public void Debug(string message)
    {

    }

    public void Warn(string message)
    {

    }

    public void Error(string message)
    {

    }
}
