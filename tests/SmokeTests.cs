using UnityEngine;
using Xunit;

public class SmokeTests : SceneTest
{
    [Fact]
    public void CitySceneBuilds()
    {
        CityScene scene = CityScene.Build();
        Assert.Equal(scene.terrain, Terrain.activeTerrain);
    }
}
