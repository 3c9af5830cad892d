/*
 * Adds an empty prefab named TrollArcherArrow to the resources and exercises the shared pool. The
 * tests cover popping and pushing the same object, reparenting, objects made ahead of time, and
 * taking every object back at once. The tests check where objects sit by counting children under
 * the pool and under other parents, and Dispose restores the resources path.
 */
using System;
using UnityEngine;
using Xunit;

public class MNObjectPoolTests : IDisposable
{
    readonly string _resourcesBefore;

    public MNObjectPoolTests()
    {
        GameData.FreshWorld();
        // The prefab's content is empty JSON; only its name is looked up.
        _resourcesBefore = GameData.ResourcesWith("TrollArcherArrow.prefab.json", "{}");
    }

    public void Dispose()
    {
        EngineLoop.ResourcesPath = _resourcesBefore;
    }

    [Fact]
    public void APushedObjectIsHandedOutAgainBeforeANewOne()
    {
        MNObjectPool pool = MNObjectPool.Instance;
        GameObject first = pool.PopFromPool("TrollArcherArrow");
        Assert.Equal("TrollArcherArrow", first.name);
        Assert.True(first.activeSelf);

        GameObject unitLayer = new GameObject("Units");
        // A push deactivates the object and puts it under the transform given.
        Assert.True(pool.PushToPool("TrollArcherArrow", first, pool.transform));
        Assert.False(first.activeSelf);
        // Popping with a parent reuses the pooled object, moves it under that parent and activates
        // it.
        GameObject again = pool.PopFromPool("TrollArcherArrow", unitLayer.transform);
        Assert.Same(first, again);
        Assert.True(again.activeSelf);
        Assert.Same(unitLayer.transform, again.transform.parent);
        // The pool is empty again, so the next pop makes a new object.
        Assert.NotSame(first, pool.PopFromPool("TrollArcherArrow"));

        // An object pushed with no parent stays where it was; if that goes, the pool makes a new one.
        pool.PushToPool("TrollArcherArrow", again);
        // The pushed object is still a child of unitLayer, so destroying the layer destroys it as
        // well; Unity's Destroy takes effect only after the step.
        UnityEngine.Object.Destroy(unitLayer);
        EngineLoop.Step();
        GameObject fresh = pool.PopFromPool("TrollArcherArrow");
        // Unity's overloaded != treats a destroyed object as null, which Assert.NotNull would not.
        Assert.True(fresh != null);
        Assert.NotSame(again, fresh);
    }

    [Fact]
    public void ObjectsMadeAheadAndObjectsStillOutAllComeBack()
    {
        // PopupGameStart makes each deck card's units ahead of the battle.
        MNObjectPool pool = MNObjectPool.Instance;
        // Both objects are made inactive under the pool's transform.
        pool.CreateObject("TrollArcherArrow", 2);
        Assert.Equal(2, pool.transform.childCount);
        Assert.False(pool.transform.GetChild(0).gameObject.activeSelf);

        GameObject field = new GameObject("Field");
        GameObject a = pool.PopFromPool("TrollArcherArrow", field.transform);
        GameObject b = pool.PopFromPool("TrollArcherArrow", field.transform);
        // Both pops take the objects made ahead, so no new one appears.
        Assert.Equal(2, pool.transform.childCount + field.transform.childCount);

        // The battle's end takes back everything still out (MNBattle).
        pool.AllPushObject();
        Assert.Equal(0, field.transform.childCount);
        Assert.False(a.activeSelf);
        Assert.False(b.activeSelf);
        GameObject next = pool.PopFromPool("TrollArcherArrow");
        // The pop after AllPushObject hands back one of the two taken objects.
        Assert.True(next == a || next == b);
        // A pop with no parent leaves the object under the pool, so the count stays at 2.
        Assert.Equal(2, pool.transform.childCount);
    }
}
