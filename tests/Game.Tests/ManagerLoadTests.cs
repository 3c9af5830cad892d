/*
 * Activating a ManagerLoad makes it ManagerLoad.instance and spawns each manager prefab once as
 * its child. The spawned RotateLock then cancels the holder's rotation within a frame, and the
 * GameObject of a second ManagerLoad is destroyed.
 */
using UnityEngine;
using Xunit;

public class ManagerLoadTests
{
    [Fact]
    public void AwakeSpawnsTheManagerPrefabsOnceAndTheirScriptsRunEachFrame()
    {
        EngineLoop.Reset();
        ManagerLoad.instance = null;
        GameObject template = new GameObject("RotateLockManager");
        template.SetActive(false);
        template.AddComponent<RotateLock>();

        GameObject holder = new GameObject("ManagerLoad");
        // Kept inactive so Awake waits until _managerPrefab is set.
        holder.SetActive(false);
        ManagerLoad load = holder.AddComponent<ManagerLoad>();
        load._managerPrefab = new[] { template };
        holder.SetActive(true);

        Assert.Same(load, ManagerLoad.instance);
        Assert.Equal(1, holder.transform.childCount);
        Transform spawned = holder.transform.GetChild(0);
        // The copy starts inactive like its template.
        spawned.gameObject.SetActive(true);
        holder.transform.rotation = Quaternion.Euler(0, 0, 45);
        EngineLoop.Step();
        Assert.Equal(0f, spawned.rotation.eulerAngles.z, 3);

        GameObject second = new GameObject("ManagerLoad2");
        second.AddComponent<ManagerLoad>();
        // Unity's == reports a destroyed object as null.
        Assert.True(second == null);
        Assert.Same(load, ManagerLoad.instance);
    }
}
