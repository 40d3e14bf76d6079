/*
 * Covers two timed components: DelayedDisableBehavior must deactivate its object once its time has
 * passed, and a DelayedDestroyBehaviour on an instantiated copy must destroy only that copy and
 * leave the prefab.
 */
using UnityEngine;
using Xunit;

public class LifecycleTests
{
    [Fact]
    public void DelayedDisableTurnsTheObjectOffAfterItsTime()
    {
        EngineHost.Reset();
        DelayedDisableBehavior disabler = null;
        EngineHost.LoadScene(() =>
        {
            disabler = new GameObject("Hint").AddComponent<DelayedDisableBehavior>();
            disabler.time = 1f;
        });

        // 0.9 s of 0.1 s frames stays under the 1 s time, and 0.2 s more crosses it.
        EngineHost.Run(0.9f, 0.1f);
        Assert.True(disabler.gameObject.activeSelf);
        EngineHost.Run(0.2f, 0.1f);
        Assert.False(disabler.gameObject.activeSelf);
    }

    [Fact]
    public void AnInstantiatedDelayedDestroyGoesAfterItsOwnTimeAndThePrefabStays()
    {
        EngineHost.Reset();
        GameObject prefab = EngineHost.MarkPrefab(new GameObject("Dust"));
        prefab.AddComponent<DelayedDestroyBehaviour>().TimeBeforeDestroy = 0.5f;

        GameObject dust = Object.Instantiate(prefab, new Vector3(2, 3, 0), Quaternion.identity);
        Assert.Equal(new Vector3(2, 3, 0), dust.transform.position);
        EngineHost.Run(0.4f, 0.1f);
        Assert.True(dust != null);
        EngineHost.Run(0.2f, 0.1f);
        // Unity's overloaded == reports a destroyed object as null, which is how the removal is
        // seen here.
        Assert.True(dust == null);
        Assert.True(prefab != null);
    }
}
