using System;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts on an empty scene with no saved player prefs, as a fresh run of the game would.
public abstract class SceneTest : IDisposable
{
    protected SceneTest()
    {
        Engine.Clear();
        PlayerPrefs.DeleteAll();
    }

    public void Dispose()
    {
        Engine.Clear();
    }
}
