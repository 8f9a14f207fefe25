/*
 * Drives the example game's scripts the way the engine would: whole frames with a set time step,
 * trigger messages carrying the player's collider, and pointer events. A base class builds a fresh
 * GameScene per test and provides helpers to run several frames, capture what an action prints to
 * the console, and load sound clips from a Sounds folder under Resources. The tests cover the
 * audio player, the controls chooser, pick-up items and their spawners, the border respawner,
 * subway scenery, traffic routes and touch buttons. State is checked after a known number of
 * frames or a known amount of simulated time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityStandardAssets.CrossPlatformInput;
using UnityStandardAssets.Utility;
using Xunit;

// A test on the example's game scene, built anew for each test.
public abstract class GameSceneTest : SceneTest
{
    /// <summary>
    /// xUnit makes a new instance for each test, so no scene state carries over between tests.
    /// </summary>
    protected readonly GameScene s;

    protected GameSceneTest()
    {
        s = GameScene.Build();
    }

    protected static void Frames(int count, float deltaTime)
    {
        // Simulated time advances by count * deltaTime; Frames(4, 1f) covers four seconds.
        for (int i = 0; i < count; i++)
            Engine.Frame(deltaTime);
    }

    // What the action prints (sounds started, warnings, errors).
    protected static string Printed(Action action)
    {
        // Output is restored in finally so a throwing action does not leave the console
        // redirected.
        TextWriter console = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(console);
        }
        return output.ToString();
    }

    protected static AudioClip Clip(string name)
    {
        // Resources.Load returns null when no asset exists at that path.
        return (AudioClip)Resources.Load("Sounds/" + name, typeof(AudioClip));
    }
}

// The game's scripts, driven as the engine drives them: frames, trigger messages, presses.
public class GameTests : GameSceneTest
{
    [Fact]
    public void AudioPlayerPlaysWarnsLoopsAndStops()
    {
        AudioPlayer audio = s.audio;
        string printed = Printed(() =>
        {
            audio.PlaySound(s.game.pickUpItemSound);
            audio.PlaySound(new AudioClip { name = "Horn" });
            audio.PlaySound(null);
        });
        // A known clip plays, a clip with an unknown name gives one warning, and null gives
        // another.
        Assert.Equal(new[] { "Sound: PickUp", "Warning: Can't find audioclip with name : Horn", "Warning: Audioclip not attached to script" },
            printed.Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries));

        audio.PlayLoopSound(Clip("Rain"));
        // A second loop request while one is already playing leaves the first clip in place.
        audio.PlayLoopSound(Clip("Success"));
        Assert.True(audio.loopSoundSource.isPlaying && audio.loopSoundSource.loop);
        Assert.Equal(Clip("Rain"), audio.loopSoundSource.clip);

        // A named loop gets its own child object, named after the loop; a repeated request with
        // the same name neither adds a child nor replaces the clip.
        audio.PlayLoopSound(Clip("Rain"), 0, "wind");
        audio.PlayLoopSound(Clip("Success"), 0, "wind");
        Assert.Equal(1, audio.transform.childCount);
        AudioSource wind = audio.transform.Find("LoopSoundObject_wind").GetComponent<AudioSource>();
        Assert.True(wind.isPlaying && wind.loop);
        Assert.Equal(Clip("Rain"), wind.clip);

        audio.MuteSounds(true);
        audio.SetLoopPitch(0.5f);
        audio.SetLoopVolume(0.25f);
        Assert.True(audio.oneShotSoundsSource.mute && audio.loopSoundSource.mute);
        // Pitch reaches only the main loop source, while volume reaches the named loop as well.
        Assert.Equal(new[] { 0.5f, 1f }, new[] { audio.loopSoundSource.pitch, wind.pitch });
        Assert.Equal(new[] { 0.25f, 0.25f }, new[] { audio.loopSoundSource.volume, wind.volume });

        audio.StopLoopSound("wind");
        // A named stop removes that loop's child; an unnamed stop halts the main loop and clears
        // its clip.
        audio.StopLoopSound();
        Assert.Null(audio.transform.Find("LoopSoundObject_wind"));
        Assert.False(audio.loopSoundSource.isPlaying);
        Assert.Null(audio.loopSoundSource.clip);
    }

    [Fact]
    public void DelayedLoopStartsAfterItsDelayUnlessStopped()
    {
        AudioSource loop = s.audio.loopSoundSource;
        s.audio.PlayLoopSound(Clip("Rain"), 1f);
        Engine.Frame(0.6f);
        Assert.False(loop.isPlaying);
        // 0.6 + 0.6 = 1.2 seconds, past the 1 second delay.
        Engine.Frame(0.6f);
        Assert.True(loop.isPlaying);
        Assert.Equal(Clip("Rain"), loop.clip);

        s.audio.StopLoopSound();
        s.audio.PlayLoopSound(Clip("Rain"), 1f);
        // Stopping before the delay runs out cancels the pending start, even three seconds later.
        s.audio.StopLoopSound();
        Frames(3, 1f);
        Assert.False(loop.isPlaying);
    }

    [Fact]
    public void ControlsChooserOpensClosesAndSetsControls()
    {
        s.chooser.OpenControlsChooser();
        Assert.True(s.chooser.controlsContainer.activeSelf);
        s.chooser.SelectSimpleControls();
        // The choice is stored on the shared GameSettings instance, not on the chooser.
        Assert.Equal(ControlsType.Simple, GameSettings.Instance.controlsType);
        s.chooser.SelectAcceleration();
        Assert.Equal(ControlsType.Accelerometer, GameSettings.Instance.controlsType);
        s.chooser.CloseControlsChooser();
        Assert.False(s.chooser.controlsContainer.activeSelf);
    }

    [Fact]
    public void ItemIsOfferedAndTakenForFuel()
    {
        PickUpItem item = s.autoItem;
        // Two frames give the item time to turn toward the camera and pick its sprite.
        Frames(2, 1f / 60);
        Vector3 toCamera = (s.camera.transform.position - item.transform.position).normalized;
        Assert.True(Vector3.Angle(item.transform.forward, toCamera) < 0.1f);
        Assert.Contains(item.renderer.sprite, item.variants);

        // SendMessage with the player's collider stands in for the physics trigger.
        item.SendMessage("OnTriggerEnter", s.player);
        Assert.True(s.ui.buttonTake.activeSelf);
        string printed = Printed(s.game.TakeItem);
        // In the default game type a take adds one fuel and leaves the item count at 0.
        Assert.Equal(new[] { 1, 0 }, new[] { s.game.fuelCount, s.game.countPickUpItems });
        Transform animal = s.game.PlaceForAnimal.transform.GetChild(0);
        Assert.Equal("Deer(Clone)", animal.name);
        Assert.True(animal.gameObject.activeInHierarchy);
        // A deer instance is placed under PlaceForAnimal, at its exact position.
        Assert.True(animal.position == s.game.PlaceForAnimal.transform.position);
        Assert.Equal("Sound: PickUp" + Environment.NewLine, printed);
        Assert.False(s.ui.buttonTake.activeSelf);
        Assert.False(item.gameObject.activeSelf);
    }

    [Fact]
    public void DrivingThroughFastOrLeavingWithdrawsTheOffer()
    {
        PickUpItem item = s.autoItem;
        Rigidbody body = s.car.GetComponent<Rigidbody>();
        // Sets the car's speed, runs a frame so the game reads it into carSpeed, then sends the
        // trigger message and reports whether the take button shows.
        bool Offered(float speed, string message)
        {
            body.velocity = new Vector3(0, 0, speed);
            Engine.Frame();
            item.SendMessage(message, s.player);
            return s.ui.buttonTake.activeSelf;
        }
        Engine.Frame();
        Assert.True(Offered(10f, "OnTriggerEnter"));
        Assert.Equal(10f, s.game.carSpeed);
        // Staying at 10 withdraws the offer that entering at 10 made.
        Assert.False(Offered(10f, "OnTriggerStay"));
        // Taking with no offer open adds no fuel.
        s.game.TakeItem();
        Assert.Equal(0, s.game.fuelCount);

        // Staying offers at -1 and 0.5 but not at -3 or 10, and leaving always withdraws.
        Assert.True(Offered(-1f, "OnTriggerStay"));
        Assert.Equal(-1f, s.game.carSpeed);
        Assert.False(Offered(-3f, "OnTriggerStay"));
        Assert.True(Offered(0.5f, "OnTriggerStay"));
        Assert.False(Offered(0f, "OnTriggerExit"));
        s.game.TakeItem();
        Assert.Equal(0, s.game.fuelCount);
        Assert.True(item.gameObject.activeSelf);
    }

    [Fact]
    public void CollectedItemModeCountsItemsAndPlacesTheAnimalOnce()
    {
        s.game.gameType = GameType.CollectedItem;
        Frames(2, 1f / 60);
        foreach (PickUpItem item in new[] { s.autoItem, s.manualItem })
        {
            item.SendMessage("OnTriggerEnter", s.player);
            s.game.TakeItem();
        }
        // In CollectedItem mode takes count items instead of fuel, and the second take places no
        // further animal.
        Assert.Equal(new[] { 0, 2 }, new[] { s.game.fuelCount, s.game.countPickUpItems });
        Assert.Equal(1, s.game.PlaceForAnimal.transform.childCount);
    }

    [Fact]
    public void ItemBobsBetweenItsHeightsAndTurnsWhileTheGameRuns()
    {
        Transform item = s.manualItem.transform;
        var heights = new List<float>();
        for (int i = 0; i < 12; i++)
        {
            Engine.Frame(0.5f);
            heights.Add((float)Math.Round(item.localPosition.y, 3));
        }
        // Frames of 0.5 s move the item 0.25 per frame between heights 1 and 2, reversing at each
        // end.
        Assert.Equal(new[] { 1.25f, 1.5f, 1.75f, 2f, 1.75f, 1.5f, 1.25f, 1f, 1.25f, 1.5f, 1.75f, 2f }, heights);
        Assert.True(item.forward == Vector3.back);

        // With the game stopped the item neither bobs nor turns.
        s.game.isStart = false;
        Vector3 position = item.position;
        Engine.Frame(0.5f);
        Assert.True(item.position == position && item.forward == Vector3.back);
    }

    [Fact]
    public void TakenItemComesBackAfterTimeToRespawn()
    {
        Frames(2, 1f / 60);
        s.autoItem.SendMessage("OnTriggerEnter", s.player);
        s.game.TakeItem();
        // After four seconds the item is still gone; by six it is back and marked as spawned.
        Frames(4, 1f);
        Assert.False(s.autoItem.gameObject.activeSelf);
        Frames(2, 1f);
        Assert.True(s.autoItem.gameObject.activeSelf && s.autoItem.ItemSpawn.isSpawn);
    }

    [Fact]
    public void ManualSpawnerDoesNotBringItsItemBack()
    {
        Engine.Frame();
        s.manualItem.SendMessage("OnTriggerEnter", s.player);
        s.game.TakeItem();
        // Sixty seconds pass without a respawn; only an explicit SpawnItem call brings this item
        // back.
        Frames(60, 1f);
        Assert.False(s.manualItem.gameObject.activeSelf);
        s.manualItem.ItemSpawn.SpawnItem();
        Assert.True(s.manualItem.gameObject.activeSelf);
    }

    [Fact]
    public void BorderPushesTheCarBackStoppedAndUpright()
    {
        Engine.Frame();
        Rigidbody body = s.car.GetComponent<Rigidbody>();
        s.car.transform.position = new Vector3(3, 0, 505);
        s.car.transform.rotation = Quaternion.Euler(10, 30, 20);
        body.velocity = new Vector3(5, 0, 20);
        body.angularVelocity = new Vector3(1, 2, 3);
        s.respawner.SendMessage("OnTriggerEnter", s.player);
        // The car is moved 50 units back along z, its velocities are zeroed, its tilt is removed
        // while its 30 degree heading is kept, and it stays non-kinematic.
        Assert.True(s.car.transform.position == new Vector3(3, 0, 455));
        Assert.True(body.velocity == Vector3.zero && body.angularVelocity == Vector3.zero);
        Assert.True(Vector3.Angle(s.car.transform.rotation * Vector3.up, Vector3.up) < 0.1f);
        Assert.True(Vector3.Angle(s.car.transform.forward, Quaternion.Euler(0, 30, 0) * Vector3.forward) < 0.1f);
        Assert.False(body.isKinematic);

        // With one car controller set, the dummy is moved to (0, 0, -50) and the car is again
        // pushed 50 units back.
        s.game.isOneCarController = true;
        s.respawner.SendMessage("OnTriggerEnter", s.player);
        Assert.True(s.game.carDummy.transform.position == new Vector3(0, 0, -50));
        Assert.True(s.car.transform.position == new Vector3(3, 0, 405));
        Assert.False(body.isKinematic);
    }

    [Fact]
    public void SubwaySwapsTheSceneryForThePlayerOnly()
    {
        Engine.Frame();
        GameObject tunnel = s.subway.subwayObjects[0], streets = s.subway.deactivateObjects[0];
        // A collider that is not the player's leaves the scenery unchanged.
        s.subway.SendMessage("OnTriggerEnter", new GameObject("Bot").AddComponent<Collider>());
        Assert.False(tunnel.activeSelf);
        Assert.True(streets.activeSelf);
        s.subway.SendMessage("OnTriggerEnter", s.player);
        Assert.True(tunnel.activeSelf);
        Assert.False(streets.activeSelf);
    }

    [Fact]
    public void RouteSpawnsBotsOnePerDelayUpToItsLimit()
    {
        WaypointRoute route = s.route;
        // The first bot appears after one second, at one of the route's spawn points, following
        // the first traffic route.
        Engine.Frame(1f);
        GameObject bot = Assert.Single(route.itemList);
        Assert.True(bot.activeInHierarchy);
        Assert.Equal(s.traffic.routes[0], bot.GetComponent<WaypointProgressTracker>().circuit);
        Assert.Contains(route.spawnPoints, point => point.position == bot.transform.position);
        // The second bot needs five more seconds, six in all.
        Frames(4, 1f);
        Assert.Single(route.itemList);
        Engine.Frame(1f);
        Assert.Equal(2, route.itemList.Count);
        // Twenty more seconds bring the count only to three, the route's limit.
        Frames(20, 1f);
        Assert.Equal(3, route.itemList.Count);

        route.RemoveItem(bot);
        // A destroyed Unity object converts to false.
        Assert.False(bot);
        Assert.Equal(2, route.itemList.Count);
        // Removing a bot frees a slot that the next one-second frame fills again.
        Engine.Frame(1f);
        Assert.Equal(3, route.itemList.Count);
        // Waypoint markers stay hidden while debug mode is off.
        Assert.All(s.markers, marker => Assert.False(marker.enabled));
    }

    [Fact]
    public void DisabledTrafficSpawnsNothingAndDebugModeShowsMarkers()
    {
        s.traffic.isEnable = false;
        s.traffic.debugModeWaypoint = true;
        Frames(10, 1f);
        Assert.Empty(s.route.itemList);
        Assert.All(s.markers, marker => Assert.True(marker.enabled));
    }

    [Fact]
    public void TouchButtonsMoveOneSharedAxis()
    {
        // A first frame is run before the shared "Horizontal" axis is looked up.
        Engine.Frame(0.1f);
        CrossPlatformInputManager.VirtualAxis axis = CrossPlatformInputManager.VirtualAxisReference("Horizontal");
        // Rounding to four places hides float noise from the summed contributions.
        float Value() => (float)Math.Round(axis.GetValue, 4);
        s.rightButton.OnPointerDown(new PointerEventData());
        // Each press adds 0.3 in its own direction: pointer down and OnPress each count once, so
        // both held on the right give 0.6.
        Assert.Equal(0.3f, Value());
        s.rightButton.SendMessage("OnPress", true);
        Assert.Equal(0.6f, Value());
        s.rightButton.OnPointerUp(new PointerEventData());
        Assert.Equal(0.3f, Value());
        s.leftButton.SendMessage("OnPress", true);
        s.leftButton.OnPointerDown(new PointerEventData());
        // The right OnPress is still held (+0.3) while two left presses add -0.6, giving -0.3;
        // releasing one left press returns the axis to 0.
        Assert.Equal(-0.3f, Value());
        s.leftButton.SendMessage("OnPress", false);
        Assert.Equal(0f, Value());
    }
}
