using UnityEngine;

// The game's scene, as the engine would load it.
public class GameScene
{
    public static GameScene Build()
    {
        var scene = new GameScene();
        return scene;
    }

    public static void Run()
    {
        GameScene scene = Build();
        Engine.Frame();
    }
}
