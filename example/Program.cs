using UnityEngine;

// The start: does the engine's part for the game's scene, then for the city designer's scene.
public static class Program
{
    public static void Main()
    {
        GameScene.Run();
        Engine.Clear();
        CityScene.Run();
        Engine.Clear();
    }
}
