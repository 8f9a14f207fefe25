/*
 * Builds the game's scene in code and then plays a short scripted session through it. Build
 * creates every object through the local helper Make, which parents it under one inactive root, so
 * every field is assigned before the root is switched on at the end and the scripts wake. Run then
 * steps engine frames and drives the scripts directly, by sending trigger and press messages with
 * the player's collider and by calling public methods, and prints the visible state after each
 * step. The fields keep the components that Run needs to reach.
 */
using System;
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;
using UnityStandardAssets.Utility;

// The game's scene, as the engine would load it. Every object is made under one inactive root and
// gets its fields before the root is switched on, as the engine sets a scene's fields before it
// wakes the scene's objects (Awake, OnEnable). Templates that the scripts instantiate (the animal
// model, the traffic bot) wait in an inactive holder, as prefabs stay out of the live scene.
public class GameScene
{
    public GGGame game;
    public AudioPlayer audio;
    public GameObject car;
    public Collider player;
    public PickUpItem autoItem;
    public PickUpItem manualItem;
    public PlayerRespawner respawner;
    public SubwayTrigger subway;
    public Traffic traffic;
    public WaypointRoute route;
    /// <summary>
    /// The length of three sets how many waypoint markers Build creates along the route.
    /// </summary>
    public MeshRenderer[] markers = new MeshRenderer[3];
    public AxisTouchButtonNGUI leftButton;
    public AxisTouchButtonNGUI rightButton;
    public AdMob adMob;
    public RewardedVideoController rewards;
    public LockItem simpleLock;
    public LockItem shopLock;
    public TimeBasedItem timeItem;
    public GameSettings settings;
    public ControlsChooser chooser;
    public GameUIController ui;
    public Camera camera;

    public static GameScene Build()
    {
        var s = new GameScene();
        var root = new GameObject("Scene");
        root.SetActive(false);

        // With no parent given, the object goes under the inactive root, so nothing wakes before
        // the root does. active: false keeps the object off even after the root is switched on.
        GameObject Make(string name, GameObject parent = null, Vector3 position = default, bool active = true)
        {
            var go = new GameObject(name);
            go.transform.parent = (parent ?? root).transform;
            go.transform.position = position;
            go.SetActive(active);
            return go;
        }
        UILabel Label(string name, GameObject parent) => Make(name, parent).AddComponent<UILabel>();
        // The path is relative to a Resources folder. A missing clip gives null rather than an
        // error.
        AudioClip Clip(string name) => (AudioClip)Resources.Load("Sounds/" + name, typeof(AudioClip));

        var cameraObject = Make("Main Camera", null, new Vector3(0, 10, 60));
        cameraObject.tag = "MainCamera";
        s.camera = cameraObject.AddComponent<Camera>();

        s.settings = Make("GameSettings").AddComponent<GameSettings>();
        var chooserObject = Make("ControlsChooser");
        s.chooser = chooserObject.AddComponent<ControlsChooser>();
        s.chooser.controlsContainer = Make("ControlsContainer", chooserObject, active: false);
        var uiObject = Make("GameUI");
        s.ui = uiObject.AddComponent<GameUIController>();
        s.ui.buttonTake = Make("ButtonTake", uiObject, active: false);

        var audioObject = Make("AudioPlayer");
        s.audio = audioObject.AddComponent<AudioPlayer>();
        s.audio.oneShotSoundsSource = audioObject.GetComponent<AudioSource>();
        s.audio.loopSoundSource = audioObject.AddComponent<AudioSource>();
        s.audio.sources = new[] { s.audio.oneShotSoundsSource, s.audio.loopSoundSource };

        // This holder stays inactive, so Deer and Bot, which are made under it, never wake and
        // serve only as templates.
        var prefabs = Make("Prefabs", active: false);
        var bot = Make("Bot", prefabs);
        bot.AddComponent<Collider>();
        bot.AddComponent<WaypointProgressTracker>();

        var dummy = Make("CarDummy");
        s.car = Make("Car", dummy, new Vector3(0, 0, 90));
        s.car.tag = "Player";
        s.player = s.car.AddComponent<Collider>();
        var gameObject = Make("GGGame");
        s.game = gameObject.AddComponent<GGGame>();
        s.game.gameType = GameType.LimitedFuel;
        s.game.Models = new[] { Make("Deer", prefabs) };
        s.game.PlaceForAnimal = Make("PlaceForAnimal", null, new Vector3(0, 0, -20));
        s.game.pickUpItemSound = Clip("PickUp");
        // CarController requires a Rigidbody, so adding it also adds a Rigidbody to the car.
        // ResetVehicle reads that body.
        s.game.carController = s.car.AddComponent<CarController>();
        s.game.car = s.car;
        s.game.carDummy = dummy;

        // Each item gets its own spawner, with the model as its child at the same world position.
        // A manual spawner starts with its model active, and an automatic one starts with it
        // hidden. For example, Fuel (manual false) gets an inactive model and Star gets an active
        // one.
        PickUpItem Item(string name, bool manual, Vector3 position)
        {
            var spawn = Make(name + "Spawn", null, position).AddComponent<PickUpItemsSpawn>();
            spawn.manualSpawner = spawn.isSpawn = manual;
            spawn.timeToRespawn = 5f;
            spawn.itemModel = Make(name, spawn.gameObject, position, manual);
            spawn.itemModel.AddComponent<Collider>();
            var item = spawn.itemModel.AddComponent<PickUpItem>();
            item.renderer = spawn.itemModel.AddComponent<SpriteRenderer>();
            item.variants = new[] { new Sprite { name = name + "Red" }, new Sprite { name = name + "Blue" } };
            item.ItemSpawn = spawn;
            return item;
        }
        s.autoItem = Item("Fuel", false, new Vector3(0, 1, 100));
        s.autoItem.isBillBoard = true;
        s.manualItem = Item("Star", true, new Vector3(20, 0, 100));
        // This runs after Item has put the model at the spawner's position, so it lifts the star
        // one unit above its spawner, which is the bottom of the 1 to 2 height range set below.
        s.manualItem.transform.localPosition = new Vector3(0, 1, 0);
        s.manualItem.isMoved = s.manualItem.isRotate = true;
        s.manualItem.minHeight = 1f;
        s.manualItem.maxHeight = 2f;
        s.manualItem.speedMove = 0.5f;
        s.manualItem.speedRotate = 90f;

        var border = Make("MapBorder", null, new Vector3(0, 0, 500));
        // The border is turned 180 degrees about Y, so its forward points back toward -z, the side
        // the car starts on. Run later moves the car to z 505, five units past the border.
        border.transform.rotation = Quaternion.Euler(0, 180, 0);
        border.AddComponent<Collider>();
        s.respawner = border.AddComponent<PlayerRespawner>();

        var entrance = Make("SubwayEntrance", null, new Vector3(-40, 0, 200));
        entrance.AddComponent<Collider>();
        s.subway = entrance.AddComponent<SubwayTrigger>();
        s.subway.activeState = true;
        // The tunnel starts hidden and the streets start shown, so a trigger entry can be seen
        // swapping them.
        s.subway.subwayObjects = new[] { Make("SubwayTunnel", active: false) };
        s.subway.deactivateObjects = new[] { Make("CityStreets") };

        s.traffic = Make("Traffic").AddComponent<Traffic>();
        s.traffic.isEnable = true;
        s.traffic.botsPrefabs = new[] { bot };
        var routeObject = Make("Route");
        s.traffic.routes.Add(routeObject.AddComponent<WaypointCircuit>());
        s.route = routeObject.AddComponent<WaypointRoute>();
        // The two spawn points lie on the x 60 line at z 0 and z 300, which are the two ends of
        // the waypoint markers made below.
        s.route.spawnPoints = new[] { Make("SpawnA", routeObject, new Vector3(60, 0, 0)).transform, Make("SpawnB", routeObject, new Vector3(60, 0, 300)).transform };
        for (int i = 0; i < s.markers.Length; i++)
        {
            // For i from 0 to 2, the markers land at z 0, 150 and 300.
            var marker = Make("Waypoint" + i, routeObject, new Vector3(60, 0, i * 150));
            marker.AddComponent<Waypoint>();
            s.markers[i] = marker.AddComponent<MeshRenderer>();
        }

        var controls = Make("TouchControls");
        s.leftButton = Make("SteerLeft", controls).AddComponent<AxisTouchButtonNGUI>();
        // Only the left button gets an axis value. The right button keeps its default, which Run
        // reads back through the virtual axis.
        s.leftButton.axisValue = -1f;
        s.rightButton = Make("SteerRight", controls).AddComponent<AxisTouchButtonNGUI>();

        s.adMob = Make("AdMob").AddComponent<AdMob>();
        var shop = Make("Shop");
        s.rewards = shop.AddComponent<RewardedVideoController>();
        s.rewards.currencyLabel = Label("Coins", shop);
        s.rewards.simpleLockUI = Make("SimpleLock", shop);
        s.rewards.simpleLockDialogUI = Make("SimpleLockDialog", shop, active: false);
        s.rewards.shopLockUI = Make("ShopLock", shop);
        s.rewards.shopLockDialogUI = Make("ShopLockDialog", shop, active: false);
        s.rewards.currentLockItemPriceLabel = Label("Price", s.rewards.shopLockUI);
        s.rewards.buyPriceLabel = Label("BuyPrice", s.rewards.shopLockDialogUI);
        s.rewards.rewardDialogUI = Make("RewardDialog", shop, active: false);
        s.rewards.rewardAmountLabel = Label("RewardAmount", s.rewards.rewardDialogUI);
        s.rewards.successSound = Clip("Success");
        s.rewards.denySound = Clip("Deny");
        s.simpleLock = Make("Jeep", shop).AddComponent<LockItem>();
        s.shopLock = Make("Truck", shop).AddComponent<LockItem>();
        // The simple lock keeps the default lock type. Only this one is a shop lock, with a price
        // of 500.
        s.shopLock.typeLock = TypeOfLock.Shop;
        s.shopLock.price = 500;
        s.rewards.lockItems.AddRange(new[] { s.simpleLock, s.shopLock });
        s.timeItem = Make("Boost", shop).AddComponent<TimeBasedItem>();
        s.timeItem.timeLabel = Label("BoostTime", s.timeItem.gameObject);

        // Switching the root on last wakes every object at once, with all fields already set.
        // Objects made with active false stay off.
        root.SetActive(true);
        return s;
    }

    public static void Run()
    {
        GameScene s = Build();
        Engine.Frame();
        Engine.Frame();
        Console.WriteLine("Fuel can shown: " + s.autoItem.gameObject.activeSelf + ", controls: " + s.settings.controlsType);

        // These messages stand in for the physics callbacks: first enter, then stay, each with the
        // collider of the car tagged Player.
        s.autoItem.SendMessage("OnTriggerEnter", s.player);
        s.autoItem.SendMessage("OnTriggerStay", s.player);
        Console.WriteLine("Player stops at the fuel can, take button shown: " + s.ui.buttonTake.activeSelf);
        // This takes the item directly. The printout then shows the fuel count, the animals placed
        // under PlaceForAnimal, and whether the can and the take button are still shown.
        s.game.TakeItem();
        Console.WriteLine("Taken: fuel " + s.game.fuelCount + ", animals placed " + s.game.PlaceForAnimal.transform.childCount
            + ", fuel can shown " + s.autoItem.gameObject.activeSelf + ", take button shown " + s.ui.buttonTake.activeSelf);

        s.car.transform.position = new Vector3(0, 0, 505);
        // The car is already past the border when the trigger message arrives. The printout shows
        // where the respawner leaves the car.
        s.respawner.SendMessage("OnTriggerEnter", s.player);
        Console.WriteLine("Player passes the border, car pushed back to " + s.car.transform.position);

        s.subway.SendMessage("OnTriggerEnter", s.player);
        Console.WriteLine("Player enters the subway: tunnel shown " + s.subway.subwayObjects[0].activeSelf
            + ", streets shown " + s.subway.deactivateObjects[0].activeSelf);

        // Twelve frames pass, one second each as the printout counts them. The printout then
        // compares the bots on the route with itemPerRoute.
        for (int i = 0; i < 12; i++)
            Engine.Frame(1f);
        Console.WriteLine("Bots on the route after 12 s: " + s.route.itemList.Count + " (at most " + s.route.itemPerRoute + ")");

        Engine.Frame();
        s.rightButton.SendMessage("OnPress", true);
        // The axis value is a float, so it is rounded to two places for the printout.
        Console.WriteLine("Right pressed, axis " + s.rightButton.axisName + ": " + Math.Round(CrossPlatformInputManager.VirtualAxisReference(s.rightButton.axisName).GetValue, 2));
        s.rightButton.SendMessage("OnPress", false);
        Console.WriteLine("Right released, axis: " + CrossPlatformInputManager.VirtualAxisReference(s.rightButton.axisName).GetValue);

        // This asks for a rewarded video while no ad is loaded. The printout shows the dialog
        // state and the coins after the yes.
        s.rewards.ShowRewardDialog();
        s.rewards.RewardDialogYes();
        Console.WriteLine("Reward video asked with none loaded: dialog shown " + s.rewards.rewardDialogUI.activeSelf + ", coins " + s.rewards.currency);
    }
}
