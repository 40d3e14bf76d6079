using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using SmartLocalization.Editor;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// The start: the game's scene written in code, since Unity's scene file is not here. Build creates
/// the real classes as the scene held them, sets the fields their code reads, holds the scene's
/// settings, builds the prefabs that code instantiates and registers the Resources paths; the host
/// hands it to EngineHost.LoadScene. The world waits inactive until LoadingScreen has opened the save.
/// A field left empty here is filled as the scene had it: art gets a blank placeholder named after the
/// field (sprite arrays and lists sixteen); a field of a controller or window class gets the scene's
/// one object of that class, of another game class (a bar, a sticker, a trigger) a part of its own;
/// an engine component field gets its owner's component (a renderer or graphic: a child holding one);
/// a string, list or array an empty one. Prefab fields are set here by hand.
/// </summary>
public static class GameScene
{
    public const string TouchAreaName = "TouchArea";

    static readonly Dictionary<Type, Component> held = new Dictionary<Type, Component>();
    static readonly List<Component> made = new List<Component>();

    public static void Build()
    {
        held.Clear();
        made.Clear();
        wired = 0;
        // The layers in their project order: "Map" is layer 9, which MapController gives its colliders.
        LayerMask.NameToLayer("Stones");
        LayerMask.NameToLayer("Map");

        GameObject loading = new GameObject("LoadingScreen");
        Add<DBController>(loading);
        Add<SQLiteController>(loading);
        Add<SQOController>(loading);
        GameObject world = new GameObject("World");
        world.SetActive(false);
        Add<LoadingScreen>(loading).game = world;

        Add<UnityEngine.EventSystems.EventSystem>(Make("EventSystem", world));
        Camera camera = Add<Camera>(Make("Main Camera", world));
        camera.gameObject.tag = "MainCamera";
        Add<FollowBehaviour>(camera.gameObject);

        foreach (Type type in Controllers)
            Add(Make(type.Name, world), type);
        Add<TouchBehaviour>(Make(TouchAreaName, world, true));
        Add<ItemPanelController>(Make("Inventory", world, true));
        Zone(Add<MultipleTrigger>(Make("Kennel", world)), 20);
        Zone(Add<PortalTrigger>(Make("Portal", world)), 44);

        Dog(world);
        // The map wakes after the dog: a resumed game's LoadMap starts the dog's body in MapController.Awake.
        Add<MapController>(Make("MapController", world));
        WireAll();
        Settings(world);
        WireAll();
        Parts();
    }

    static int wired;

    static void WireAll()
    {
        for (; wired < made.Count; wired++)
            Wire(made[wired]);
    }

    /// <summary>The scene's controllers, one object each.</summary>
    static readonly Type[] Controllers =
    {
        typeof(SoundsController), typeof(Map), typeof(StonesController), typeof(ItemsController), typeof(ChestController),
        typeof(EnemiesController), typeof(NorbeLor.Tunnel.TunnelsController), typeof(UseableItemController),
        typeof(AdminWallController), typeof(CellPathfind), typeof(SaveController),
        typeof(FoodController), typeof(EnergyController), typeof(HealthController), typeof(SleepController),
        typeof(LightController), typeof(ScareController), typeof(DeathContoller), typeof(AutoEatController),
        typeof(AutoSleepController), typeof(VegetableAutoSleepController), typeof(BuffController),
        typeof(MoneyController), typeof(CrystalController), typeof(BagController), typeof(Inventory),
        typeof(InventoryItemsController), typeof(CollectionController), typeof(RollController),
        typeof(DailyBonusController), typeof(PortalController), typeof(AchievementsController),
        typeof(FrameTutorialController), typeof(ActionsController), typeof(WearController), typeof(IngameTutorial),
        typeof(InterfaceController), typeof(SocialWindowsController),
        typeof(LanguageController), typeof(ComicsController), typeof(StatsController),
        typeof(BillingController), typeof(BowlSpawner), typeof(DustSpawner), typeof(PushNotifyController),
        typeof(SlowDogController), typeof(TrashTrigger), typeof(GrandmaCharacterController), typeof(PausePanel),
        typeof(ShopWorkerCharacterController), typeof(QuestController), typeof(GameCenterController),
        typeof(ApplicationController),
    };

    static void Dog(GameObject world)
    {
        GameObject go = Make("Dog", world);
        Add<Rigidbody2D>(go).gravityScale = 1;
        Add<CircleCollider2D>(go).radius = 0.4f;
        Add<PlayerController>(go).startPosition = new Vector3(25, 1.5f, 0);
        DogBehaviour dog = Add<DogBehaviour>(go);
        dog.DigSpeed = 2;
        dog.ClimbSpeed = 3;
        dog.JumpDownForce = 150;
        Add<DogAnimator>(go);
    }

    static void Settings(GameObject world)
    {
        Map map = Get<Map>();
        map.Filled = map.FilledFull = Block<FilledBlockController>("FilledBlock");
        map.Empty = map.EmptyFull = Block<EmptyBlockController>("EmptyBlock");
        map.Top = Block<TopBlockController>("TopBlock");

        MapController mapController = Get<MapController>();
        mapController.BlockMoveSample = Prefab("BlockMove", typeof(SpriteRenderer), typeof(MoveBlockBehaviour));
        mapController.BlockMoveEnemySample = Prefab("BlockMoveEnemy", typeof(SpriteRenderer), typeof(MoveBlockBehaviour));
        mapController.DropDust = Prefab("DropDust", typeof(SpriteRenderer));
        mapController.BombExplode = Prefab("BombExplode", typeof(SpriteRenderer));

        StonesController stones = Get<StonesController>();
        stones.RoundStone = Prefab("RoundStone", typeof(SpriteRenderer), typeof(CircleCollider2D), typeof(Rigidbody2D), typeof(AudioDistanceSource), typeof(DropStoneBehaviour));
        stones.SquareStone = Prefab("SquareStone", typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(SquareStoneBehaviour));
        stones.RoundStone.layer = stones.SquareStone.layer = LayerMask.NameToLayer("Stones");
        stones.SquareStoneUnderMap = Prefab("SquareStoneUnderMap", typeof(SpriteRenderer));
        stones.stonesUnderGroundOne = stones.stonesUnderGroundTwo = stones.stonesUnderGroundThird = new int[MapController.MAP_WIDTH];

        ItemBehaviour bone = Item("Bone", "6f1c2a0e-0001-4000-8000-000000000001");
        ItemBehaviour crystal = Item("Crystal", "6f1c2a0e-0002-4000-8000-000000000002");
        crystal.isCrystalItem = true;
        ItemBehaviour rollBall = Item("RollBall", "6f1c2a0e-0003-4000-8000-000000000003");
        rollBall.isRollBallItem = true;
        Get<ItemsController>().items.AddRange(new[] { bone, crystal, rollBall });
        KeyBehaviour key = (KeyBehaviour)Item("Key", "6f1c2a0e-0004-4000-8000-000000000004", typeof(KeyBehaviour));
        InventoryItemsController inventory = Get<InventoryItemsController>();
        inventory.keysPrefabs.Add(key);
        inventory.resourcePath = "Items";
        inventory.GoldAsGood = Item("Gold", "6f1c2a0e-0005-4000-8000-000000000005");
        inventory.GoldAsGood.isGoldItem = true;
        inventory.crystalAsGood = crystal;
        inventory.crystalItem = Goods<CrystalsAsGoods>("Crystals", "6f1c2a0e-0101-4000-8000-000000000101");
        inventory.RandomDefaultItem = Goods<GoldAsGoods>("Coins", "6f1c2a0e-0102-4000-8000-000000000102");
        Get<IngameTutorial>().tnt = Goods<TNTBehaviour>("TNT", "6f1c2a0e-0103-4000-8000-000000000103");
        Goods<BeaconBehaviour>("Beacon", "6f1c2a0e-0104-4000-8000-000000000104");
        Goods<LighterBehaviour>("Torch", "6f1c2a0e-0105-4000-8000-000000000105");
        WearController wear = Get<WearController>();
        wear.shareWear = Goods<WearBehaviour>("Cap", "6f1c2a0e-0106-4000-8000-000000000106");
        // Beside the Cap (the share's), one plain wear for each other buff: the daily bonus and the collections give them.
        wear.wears = new[] { wear.shareWear, Wear("Boots", 1, BuffType.DOG_SPEED), Wear("Parachute", 2, BuffType.NO_DAMAGE_BY_STOP_FLY),
            Wear("Bib", 3, BuffType.DOG_FOOD_DEGREES), Wear("Headlamp", 4, BuffType.DOG_LIGHT), Wear("Backpack", 5, BuffType.BAG_MAX),
            Wear("Gloves", 6, BuffType.TNT_PRICE), Wear("Helmet", 7, BuffType.NO_DAMAGE_BY_STONE_AND_TNT), Wear("Mask", 8, BuffType.FRIGHTEN_BLUE_ENEMY) };
        Comics<StartGameComics>(1);
        Comics<CollectionComics>(2);
        for (int i = 3; i <= 5; i++)
            Comics<UniversalComics>(i);
        ChestController chests = Get<ChestController>();
        ChestBehaviour chest = Prefab("Chest", typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(GuidForObject), typeof(ChestBehaviour)).GetComponent<ChestBehaviour>();
        chest.GetComponent<GuidForObject>().ItemGUIDString = "6f1c2a0e-0301-4000-8000-000000000301";
        chest.key = key;
        chest.awards = new AbstractItem[] { inventory.RandomDefaultItem };
        chests.chestsPrefabs.Add(chest);
        GenerateTemplate chestTemplate = Add<GenerateTemplate>(Make("ChestTemplate", world));
        chestTemplate.SizeX = 3;
        chestTemplate.SizeY = 2;
        for (int x = 0; x < 3; x++)
            chestTemplate.SetTileValue(x, 0, GenerateTemplateDesignations.E);
        chestTemplate.SetTileValue(1, 1, GenerateTemplateDesignations.C);
        chests.boxesPrefabs = new BoxBehaviour[Enum.GetValues(typeof(BoxTypes)).Length];
        for (int i = 0; i < chests.boxesPrefabs.Length; i++)
            chests.boxesPrefabs[i] = Prefab("Box" + i, typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(Rigidbody2D), typeof(BoxBehaviour)).GetComponent<BoxBehaviour>();
        Get<EnemiesController>().cellEnemyPrefab = Prefab("IncellEnemy", typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(Rigidbody2D), typeof(IncellEnemyAnimator), typeof(IncellEnemyBehaviour));

        GroundLayerType type = Add<GroundLayerType>(Make("GroundType", world));
        mapController.layers = new GroundLayer[MapController.MAP_HEIGTH / 5];
        for (int i = 0; i < mapController.layers.Length; i++)
        {
            GroundLayer layer = Add<GroundLayer>(Make("Layer" + i, world));
            layer.type = type;
            layer.startDepth = i * 5;
            layer.endDepth = i * 5 + 4;
            layer.StonesCount = 4;
            layer.BlocksCount = 2;
            layer.BoxCount = 1;
            layer.crystalsCount = 1;
            layer.rollBallsCount = i % 3 == 0 ? 1 : 0;
            layer.IncellEnemyCount = i > 2 ? 1 : 0;
            layer.items = new[] { new ItemCountEntry(bone, 3) };
            layer.keyGround = i == 2 ? key : null;
            layer.chest = i == 2 ? chest : null;
            layer.chestTemplate = chestTemplate;
            mapController.layers[i] = layer;
        }
        mapController.Dino1Width = mapController.Dino2Width = mapController.Dino3Width = 3;
        mapController.Dino1Length = mapController.Dino2Length = mapController.Dino3Length = 2;

        Upgrade("Energy", Get<EnergyController>().Upgrader, 100, 125, 150, 175, 200);
        Upgrade("Food", Get<FoodController>().Upgrader, 100, 125, 150, 175, 200);
        Upgrade("Health", Get<HealthController>().Upgrader, 100, 125, 150, 175, 200);
        Upgrade("Fear", Get<ScareController>().Upgrader, 100, 125, 150, 175, 200);
        Upgrade("Light", Get<LightController>().Upgrader, 1, 2, 3, 4, 5);
        Upgrade("Bag", Get<BagController>().Upgrader, 6, 8, 10, 12, 14);
        Get<HealthController>().FallDamageForCells = new int[] { 0, 0, 0, 0, 10, 15, 20, 25, 30, 35, 40, 45, 50, 55, 60 };
        List<IngameTutorailEntry> hints = new List<IngameTutorailEntry>();
        foreach (IngameTutorialTypes hint in Enum.GetValues(typeof(IngameTutorialTypes)))
        {
            GameObject arrow = Make("Arrow" + hint, world);
            Make("Pointer", arrow).AddComponent<Animator>();
            arrow.SetActive(false);
            hints.Add(new IngameTutorailEntry { type = hint, text = "Tutorial." + hint, arrow = arrow });
        }
        Get<IngameTutorial>().tutorial = hints.ToArray();
        LightController light = Get<LightController>();
        light.gameObject.AddComponent<Image>();
        light.uilightGO.AddComponent<Image>();
        FrameTutorialWindow frames = Get<FrameTutorialWindow>();
        Make("Dot", Make("Counter", frames.counterPrefab));
        frames.scrollRect.gameObject.AddComponent<HorizontalScrollSnap>();
        Get<IngameTutorial>().tutorialArrowForScreen.gameObject.AddComponent<Canvas>();
        Add(Get<SocialWindowsController>().sticker, typeof(Animation), false);
        SleepEnergyBuyButton energyBuy = (SleepEnergyBuyButton)Add(Make("SleepEnergyBuyButton", Get<SleepController>().gameObject, true), typeof(SleepEnergyBuyButton), false);
        energyBuy.gameObject.SetActive(false);
        Get<SleepController>().SleepEnergyBuyButtons = new[] { energyBuy };
        // The pause screen and its touch area, hidden until ShowPause: a finger drawn across the area
        // closes the pause, and the area passes the finger on to the touch area until it is lifted.
        PausePanel pause = Get<PausePanel>();
        pause.touchGO.name = "PauseArea";
        pause.touchGO.AddComponent<PauseTouchHandler>();
        Add(pause.touchGO, typeof(PauseTouchBehaviour), false);
        pause.touchGO.SetActive(false);
        pause.pauseGO.SetActive(false);
        PushNotifyController push = Get<PushNotifyController>();
        push.url_ = PushServiceStandIn.Start().Url;
        push.textForComebackNotifies = new[] { "Push.Comeback.1", "Push.Comeback.2" };
        Get<FollowBehaviour>().ObjectToFollow = Get<DogBehaviour>().gameObject;
        NorbeLor.Tunnel.TunnelsController tunnels = Get<NorbeLor.Tunnel.TunnelsController>();
        tunnels.prefab = Prefab("Tunnel", typeof(SpriteRenderer), typeof(GuidForObject), typeof(NorbeLor.Tunnel.TunnelBehaviour));
        tunnels.prefab.GetComponent<GuidForObject>().ItemGUIDString = "6f1c2a0e-0201-4000-8000-000000000201";
        WireAll();
        Zone(Get<TrashTrigger>(), 30);
        Zone(Get<AutoEatController>(), 18);
        Zone(Get<AutoSleepController>(), 21);
        ItemPanelController panel = Get<ItemPanelController>();
        for (int i = 0; i < InventoryItemsController.MAX_ITEMS_IN_INVENTORY; i++)
        {
            panel.elements.Add((InventoryElement)Add(Make("Slot" + i, panel.gameObject, true), typeof(InventoryElement), false));
            panel.elements[i].slotNumber = i;
        }
        PickupsAndSale();
        Dig(world);
        Shop(world);
        Needs();
        Tutorials(world);
        Collections(world);
        Achievements(world);
        Social();
        StonesAndChests();
        Inventory();
        BonusAndRoll(world);
        Death();
        Enemies(world);
        Portal();
        Tunnels();
        // The counters and stickers that found items fly to stand at the top of the screen, which
        // follows the dog.
        Component[] hud = { Get<MoneyController>().FlyGoldTarget, Get<CrystalController>().FlyCrystalTarget, Get<RollController>().sticker.transform,
            Get<PortalController>().sticker, Get<InventoryItemsController>().keySticker };
        for (int i = 0; i < hud.Length; i++)
        {
            hud[i].transform.SetParent(Get<Camera>().transform, false);
            hud[i].transform.localPosition = new Vector3(i - 2, 4.5f, 0);
        }
    }

    // Every kind of item the layers hold beside the bones: a gold coin each, a portal part on every
    // third layer from the fourth, a scroll on the second; a bone sells for 10 in the trash zone, whose
    // bar sells the bag.
    static void PickupsAndSale()
    {
        ItemsController items = Get<ItemsController>();
        ItemBehaviour bone = items.items[0];
        bone.price = 10;
        bone.SellAnimationCost = Make("SellAnimationCost", bone.gameObject);
        Make("Text", bone.SellAnimationCost).AddComponent<TextMesh>();
        bone.SellAnimationCost.SetActive(false);
        ItemBehaviour gold = Get<InventoryItemsController>().GoldAsGood;
        items.items.Add(gold);
        PortalController portal = Get<PortalController>();
        for (int i = 1; i <= 3; i++)
        {
            ItemBehaviour part = Item("PortalPart" + i, "6f1c2a0e-040" + i + "-4000-8000-00000000040" + i, typeof(PortalPartItem));
            part.isPortalItem = true;
            portal.partsPrefabs.Add(part);
        }
        items.items.AddRange(portal.partsPrefabs);
        items.useableItemPrefab = Item("UseableItem", "6f1c2a0e-0006-4000-8000-000000000006").gameObject;
        ActionScrollBehaviour scroll = Goods<ActionScrollBehaviour>("Scroll", "6f1c2a0e-0107-4000-8000-000000000107");
        scroll.type = ActionScrollBehaviour.ActionScrollTypes.CRYSTALS;
        scroll.crystalsCount = 10;
        GroundLayer[] layers = Get<MapController>().layers;
        for (int i = 0; i < layers.Length; i++)
        {
            List<ItemCountEntry> entries = new List<ItemCountEntry>(layers[i].items) { new ItemCountEntry(gold, 1) };
            if (i % 3 == 0 && i > 0 && i / 3 <= portal.partsPrefabs.Count)
                entries.Add(new ItemCountEntry(portal.partsPrefabs[i / 3 - 1], 1));
            layers[i].items = entries.ToArray();
        }
        layers[1].scroll = scroll;
        // The home's yard, three cells wide, where a walk home ends.
        Get<TrashTrigger>().GetComponent<BoxCollider2D>().size = new Vector2(3, 1);
        Get<TrashTrigger>().progressBar.action.AddListener(Get<BagController>().RemoveAllFromBag);
        Get<ShopWorkerCharacterController>().sounds = new[] { new AudioClip { name = "ShopWorkerSound" } };
    }

    // The depth meter at the screen's side: it fades in below the surface, its circle and scales
    // move with the dog's depth (scales 10 points a cell).
    static void Dig(GameObject world)
    {
        GameObject go = Make("DepthMeter", world, true);
        go.AddComponent<CanvasGroup>();
        DepthMeter meter = Add<DepthMeter>(go);
        meter.dogTransform = Get<DogBehaviour>().transform;
        meter.scalesTransform = (RectTransform)Make("Scales", go, true).transform;
        meter.countersTransform = (RectTransform)Make("Counters", go, true).transform;
        meter.scalesTransform.sizeDelta = meter.countersTransform.sizeDelta = new Vector2(40, 900);
        meter.PanelHeight = 200;
        meter.PanelHeightWithCircleOffset = 180;
    }

    // The shop (DonatPopup, hidden until shown) with a page for each DonatType: the goods' elements, each
    // with its buy button (a real-money one hidden until the store gives its price), the ad slot, share
    // and rate on the shop page; unlimited energy, the deal, the day's bonus, the two offers of gold at
    // the end and the scroll's offer on pages of their own. The store's product list holds the
    // real-money goods. The Cap, the share's wear, raises the sell price.
    static void Shop(GameObject world)
    {
        DonatPopup shop = Add<DonatPopup>(Make("DonatPopup", world, true));
        shop.closeButton = (Animator)Add(Make("DonatClose", shop.gameObject, true), typeof(Animator), false);
        shop.closeButton.gameObject.AddComponent<Button>().onClick.AddListener(shop.Hide);
        Make("OpenShop", world, true).AddComponent<Button>().onClick.AddListener(shop.Show);
        // The alert for a purchase that can't be made: its OK button plays "Out", whose end disables it.
        UniversalAlertWindow alert = Get<InterfaceController>().UniversalAlertWindow;
        Make("AlertOk", alert.gameObject, true).AddComponent<Button>().onClick.AddListener(alert.Buy);
        AnimationClip alertOut = Clip("Out");
        alertOut.AddEvent(new AnimationEvent { functionName = "Disable", time = 0.5f });
        alert.animation.AddClip(alertOut, "Out");
        Get<WearController>().shareWear.buff = BuffType.SELL_ITEM_GOLD;
        ActionBehaviour deal = Goods<ActionBehaviour>("Deal", "6f1c2a0e-0108-4000-8000-000000000108");
        deal.crystalsCount = 10;
        deal.isEnergy = true;
        deal.energyDays = 7;
        List<AbstractItem> goods = new List<AbstractItem>
        {
            Sell("Crystals", BuyAbleItem.CurrencyType.Real, 0, "crystals"), Sell("TNT", BuyAbleItem.CurrencyType.Gold, 50),
            Sell("Beacon", BuyAbleItem.CurrencyType.Gold, 100), Sell("Torch", BuyAbleItem.CurrencyType.Crystal, 2),
            Sell("Deal", BuyAbleItem.CurrencyType.Real, 0, "deal"),
        };
        ((CrystalsAsGoods)goods[0]).money = 10;
        foreach (GalmeVel.AsingBuffs.UnlimEnergyType type in Enum.GetValues(typeof(GalmeVel.AsingBuffs.UnlimEnergyType)))
        {
            Goods<UnlimEnergyBehaviour>("Energy" + type, "6f1c2a0e-011" + (int)type + "-4000-8000-00000000011" + (int)type).type = type;
            goods.Add(Sell("Energy" + type, BuyAbleItem.CurrencyType.Real, 0, "energy_" + type.ToString().ToLower()));
        }
        WireAll();
        List<string> storeIDs = new List<string>();
        List<DonatWindowElement> elements = new List<DonatWindowElement>();
        foreach (AbstractItem item in goods)
        {
            DonatWindowElement element = (DonatWindowElement)Add(Make("Element" + item.Name, item is UnlimEnergyBehaviour ? shop.energyContent : shop.donatContent, true), typeof(DonatWindowElement), false);
            element.item = item;
            element.customUnlimEnergy = item as UnlimEnergyBehaviour;
            elements.Add(element);
            Make("Buy" + item.Name, element.gameObject, true).AddComponent<Button>().onClick.AddListener(element.Buy);
            WireAll();
            element.lbl_price.text = item.GetBuyAbleParams().Cost.ToString();
            if (item.storeID != "")
            {
                storeIDs.Add(item.storeID);
                element.gameObject.SetActive(false);
            }
        }
        shop.items = goods.ToArray();
        shop.elements = elements.ToArray();
        // The end's offers of gold for real money.
        MoneyHelpBehaviour[] offers = new MoneyHelpBehaviour[2];
        for (int i = 0; i < offers.Length; i++)
        {
            MoneyHelpBehaviour offer = offers[i] = Make("BuyHelpDev" + (i + 1), shop.endGameContent, true).AddComponent<MoneyHelpBehaviour>();
            offer.money = 1000 * (i + 1);
            offer.storeID = "gold_" + offer.money;
            storeIDs.Add(offer.storeID);
            offer.gameObject.AddComponent<Button>().onClick.AddListener(() => shop.BuyHelpDev(offer));
        }
        shop.firstPriceObject = offers[0];
        shop.secondPriceObject = offers[1];
        VoxelBusters.NativePlugins.NPSettings.Billing.Products = storeIDs.ConvertAll(id => new VoxelBusters.NativePlugins.BillingProduct { ProductIdentifier = id, Price = 0.99f, CurrencySymbol = "$" }).ToArray();
        // The ad slot: the button while an ad may be watched, the time to the next ones while not.
        shop.adObject.transform.SetParent(shop.donatContent.transform, false);
        shop.donatAvailable = new[] { Make("AdAvailable", shop.adObject, true) };
        Make("DonatAd", shop.donatAvailable[0], true).AddComponent<Button>().onClick.AddListener(shop.ShowAd);
        shop.donatNotAvailable = new[] { Make("AdNotAvailable", shop.adObject, true) };
        Add(shop.donatNotAvailable[0], typeof(DonatPopapTimer), false);
        shop.donatNotEnabled = new[] { Make("AdNotEnabled", shop.adObject, true) };
        Make("DonatShare", shop.donatContent, true).AddComponent<Button>().onClick.AddListener(shop.Share);
        Make("DonatRate", shop.donatContent, true).AddComponent<Button>().onClick.AddListener(shop.RateUs);
        Make("BuyAction", shop.actionContent, true).AddComponent<Button>().onClick.AddListener(shop.BuyAction);
        Make("BuyScrollAction", shop.scrollActionContent, true).AddComponent<Button>().onClick.AddListener(shop.BuyScrollAction);
        Make("GetDailyBonus", shop.bonusContent, true).AddComponent<Button>().onClick.AddListener(shop.GetDailyBonus);
        shop.pbElements = new Image[11];
        for (int i = 0; i < shop.pbElements.Length; i++)
            shop.pbElements[i] = Make("BonusDay" + i, shop.bonusContent, true).AddComponent<Image>();
        WireAll();
        foreach (Image image in new[] { shop.actionWear, shop.sa_doubleWearImage, shop.dailyBonusItem, Get<InterfaceController>().awardScreen.icon })
            image.gameObject.AddComponent<AspectRatioFitter>();
        shop.screenBlocker.SetActive(false);
        Get<InterfaceController>().awardScreen.gameObject.SetActive(false);
    }

    // A good for sale: its currency, cost, store product id (a real-money one's), and a slot in the bag
    // for one bought with gold or crystals.
    static AbstractItem Sell(string name, BuyAbleItem.CurrencyType currency, int cost, string storeID = "")
    {
        AbstractItem item = Resources.Load<GameObject>("Items/" + name).GetComponent<AbstractItem>();
        item.Buyable = true;
        item.storeID = storeID;
        item.BuyAbleParams = new BuyAbleItem { Currency = currency, Cost = cost, puttingInSlot = currency != BuyAbleItem.CurrencyType.Real, description = "Shop." + name };
        return item;
    }

    // Energy, sleep and food: the kennel zones know the dog by its collider (the fill had made each a
    // solid part of its own), the sleep, wake, video, energy and home-eat buttons, the meal's bowl and
    // gold label, and the needs' settings.
    static void Needs()
    {
        Collider2D dog = Get<DogBehaviour>().GetComponent<Collider2D>();
        AutoEatController eat = Get<AutoEatController>();
        AutoSleepController autoSleep = Get<AutoSleepController>();
        Object.DestroyImmediate(eat.kennelCollider.gameObject);
        Object.DestroyImmediate(autoSleep.kennelCollider.gameObject);
        eat.kennelCollider = autoSleep.kennelCollider = dog;
        // The meal's bar is filled by AutoEatController itself.
        eat.progressBar.fillInside = false;
        Get<FoodController>().debugModify = 1;
        Get<PlayerController>().FoodPerBlock = 1;

        SleepController sleep = Get<SleepController>();
        sleep.CameraPosition = new Vector2(20, 1.02f);
        Get<MultipleTrigger>().Animators.Add(Sticker("SleepButton", Get<MultipleTrigger>().gameObject, sleep.SleepFromButton));
        Object.DestroyImmediate(sleep.sleepADKennel.gameObject);
        sleep.sleepADKennel = Sticker("SleepVideoButton", sleep.gameObject, sleep.ShowAd);
        // The wake button is on the countdown, which shows while the dog sleeps.
        Make("WakeUpButton", Get<EnergyController>().timer.gameObject, true).AddComponent<Button>().onClick.AddListener(sleep.WakeUp);
        // The energy buy button and the unlimited-energy sticker open the shop on its energy page.
        sleep.SleepEnergyBuyButtons[0].gameObject.AddComponent<Button>().onClick.AddListener(() => DonatPopup.Instance.ShowAsEnergy());
        sleep.UnlimEnergyButton.gameObject.AddComponent<Button>().onClick.AddListener(() => DonatPopup.Instance.ShowAsEnergy());
        sleep.UnlimEnergyButton.gameObject.SetActive(false);
        PlayerController player = Get<PlayerController>();
        GameObject homeEat = Make("HomeEatButton", Get<MultipleTrigger>().gameObject, true);
        Animator homeEatAnimator = (Animator)Add(homeEat, typeof(Animator), false);
        homeEat.AddComponent<Button>().onClick.AddListener(() => player.HomeEat(homeEatAnimator));

        GameObject bowl = Prefab("Bowl", typeof(SpriteRenderer), typeof(Animator));
        bowl.GetComponent<Animator>().AddState("Bowl", Clip("Bowl"));
        Make("Soup", bowl).AddComponent<SpriteRenderer>();
        Get<BowlSpawner>().bowlPrefab = bowl;
        GameObject label = Prefab("MoneyAnimation");
        Make("Text", label).AddComponent<TextMesh>();
        Get<MoneyController>().moneyAnimation = label;
    }

    // A kennel sticker that is a button, hidden until its code shows it.
    static KennelSticker Sticker(string name, GameObject parent, UnityEngine.Events.UnityAction click)
    {
        GameObject go = Make(name, parent, true);
        go.AddComponent<Button>().onClick.AddListener(click);
        go.SetActive(false);
        return (KennelSticker)Add(go, typeof(KennelSticker), false);
    }

    // The frame tutorial: the HUD button that shows it, its window fading as a whole, its pages (a
    // prefab of a blank picture and two texts) in the scroll's content, the next button.
    static void Tutorials(GameObject world)
    {
        FrameTutorialWindow frames = Get<FrameTutorialWindow>();
        Make("TutorialButton", world, true).AddComponent<Button>().onClick.AddListener(Get<FrameTutorialController>().ShowFullTutorial);
        frames.CanvasGroup = frames.gameObject.AddComponent<CanvasGroup>();
        frames.prefab = Prefab("FrameTutorialPage", typeof(FrameTutorialWindowElement));
        RectTransform pages = (RectTransform)Make("Pages", frames.scrollRect.gameObject, true).transform;
        frames.elementsParent = frames.scrollRect.content = pages;
        // The width that the layout gives the full tutorial's pages, a view's width each: the scroll's
        // position then tells the page.
        pages.sizeDelta = new Vector2(14 * 100, 100);
        HorizontalScrollSnap snap = frames.scrollRect.GetComponent<HorizontalScrollSnap>();
        snap.scrollRect = frames.scrollRect;
        snap.scrollParent = pages;
        snap.speed = 2;
        frames.nextButton.name = "NextButton";
        frames.nextButton.AddComponent<Button>().onClick.AddListener(frames.OnNextFrameButtonClick);
        // The full bag's sign, played as the bag fills just before the BAG hint starts.
        GameObject bagSign = Make("BagSign", Get<StatsController>().gameObject, true);
        Get<StatsController>().BagAnimlist.Add((Animator)Add(bagSign, typeof(Animator), false));
        bagSign.SetActive(false);
    }

    // Two collections of three items each, one item buried in each of the first six layers, awarding a
    // wear (the Helmet, the Mask); their shelves and the award window; the window's button, and a
    // replay element for each comic.
    static void Collections(GameObject world)
    {
        CollectionController collections = Get<CollectionController>();
        CollectionsWindow window = Get<CollectionsWindow>();
        GroundLayer[] layers = Get<MapController>().layers;
        List<AchivementItemBehaviour> items = new List<AchivementItemBehaviour>();
        window.shelfs = new CollectionsShelf[2];
        for (int c = 0; c < 2; c++)
        {
            Collection collection = Prefab("Collection" + (c + 1), typeof(GuidForObject), typeof(Collection)).GetComponent<Collection>();
            collection.GetGuid().ItemGUIDString = "6f1c2a0e-050" + c + "-4000-8000-00000000050" + c;
            collection.Name = "Collection." + (c + 1);
            collection.indexInWindow = c;
            collection.moneyReward = 300;
            collection.crystalReward = c * 5;
            collection.wear = Get<WearController>().wears[7 + c];
            CollectionsShelf shelf = (CollectionsShelf)Add(Make("Shelf" + (c + 1), window.gameObject, true), typeof(CollectionsShelf), false);
            shelf.nameButton = Make("NameButton", shelf.gameObject, true);
            GameObject claim = Make("CollectionAward" + (c + 1), shelf.nameButton, true);
            claim.AddComponent<Button>().onClick.AddListener(shelf.TakeAward);
            shelf.completedButton = claim.transform;
            shelf.items = new CollectionShelfItem[3];
            for (int i = 0; i < 3; i++)
            {
                int n = c * 3 + i;
                AchivementItemBehaviour item = (AchivementItemBehaviour)Item("Find" + (n + 1), "6f1c2a0e-041" + n + "-4000-8000-00000000041" + n, typeof(AchivementItemBehaviour));
                item.AchievmentGroup = collection;
                item.SpriteRenderer.sprite = new Sprite { name = item.name };
                items.Add(item);
                layers[n].items = layers[n].items.Concat(new[] { new ItemCountEntry(item, 1) }).ToArray();
                shelf.items[i] = (CollectionShelfItem)Add(Make("ShelfItem" + (n + 1), shelf.gameObject, true), typeof(CollectionShelfItem), false);
            }
            window.shelfs[c] = shelf;
        }
        collections.Items = items.ToArray();
        Get<ItemsController>().items.AddRange(items.ToArray());
        collections.sticker.AddComponent<Animation>();
        collections.sticker.SetActive(false);
        collections.awardWindow.ItemRewardImage.gameObject.AddComponent<AspectRatioFitter>();
        collections.awardWindow.gameObject.SetActive(false);
        Make("CollectionAwardTake", collections.awardWindow.gameObject, true).AddComponent<Button>().onClick.AddListener(collections.awardWindow.TakeAward);
        Make("CollectionsButton", world, true).AddComponent<Button>().onClick.AddListener(window.Open);
        Make("CollectionsClose", window.gameObject, true).AddComponent<Button>().onClick.AddListener(window.Close);
        for (int i = 0; i < 5; i++)
        {
            GameObject replay = Make("ComicsReplay" + (i + 1), window.gameObject, true);
            ComicsWindowsElement element = (ComicsWindowsElement)Add(replay, typeof(ComicsWindowsElement), false);
            element.comicsIndex = i;
            replay.AddComponent<Button>().onClick.AddListener(element.ClickButton);
        }
    }

    // An achievement for each kind of progress that the code raises, of three stages paid in coins;
    // the window's panels and award window; grandma on the surface, whose bar opens the window; the
    // dog's run and fall counter.
    static void Achievements(GameObject world)
    {
        AchievementsController achievements = Get<AchievementsController>();
        AbstractItem coins = Get<InventoryItemsController>().RandomDefaultItem;
        List<AchievementData> list = new List<AchievementData>();
        foreach (AchievementConditionTypes type in Enum.GetValues(typeof(AchievementConditionTypes)))
        {
            AchievementData data = new AchievementData { Guid = "achievement-" + type, numberInGameCenter = list.Count + 1 };
            data.conditions = new AchievementData.Condition[3];
            for (int i = 0; i < 3; i++)
                data.conditions[i] = new AchievementData.Condition
                {
                    type = type, maxProgress = 3 * (int)Math.Pow(10, i), AndroidID = "achievement_" + type + "_" + (i + 1),
                    award = new[] { new AchivementAwardEntry { item = coins, count = 50 << i } },
                };
            list.Add(data);
        }
        achievements.achievements = list.ToArray();
        achievements.sticker.SetActive(false);

        AchievementWindowPanel panel = (AchievementWindowPanel)Add(EngineHost.MarkPrefab(new GameObject("AchievementPanel", typeof(RectTransform))), typeof(AchievementWindowPanel), false);
        panel.onButton = Make("AchievementClaim", panel.gameObject, true);
        panel.onButton.AddComponent<Button>().onClick.AddListener(panel.GetAward);
        panel.medals = new[] { Make("Medal1", panel.gameObject, true), Make("Medal2", panel.gameObject, true), Make("Medal3", panel.gameObject, true) };
        foreach (GameObject medal in panel.medals)
            medal.SetActive(false);
        AchievementWindow window = Get<AchievementWindow>();
        window.panelPrefab = panel;
        Make("AchievementsButton", world, true).AddComponent<Button>().onClick.AddListener(achievements.ShowWindow);
        Make("AchievementsClose", window.gameObject, true).AddComponent<Button>().onClick.AddListener(window.Close);
        QuestAwardWindow award = Get<QuestAwardWindow>();
        Image icon = Make("AwardIcon", award.gameObject, true).AddComponent<Image>();
        award.itemAward = new[] { icon };
        award.itemAwardGO = new[] { icon.gameObject };
        award.itemAwardAspect = new[] { icon.gameObject.AddComponent<AspectRatioFitter>() };
        award.itemAwardCount = new[] { Make("AwardCount", award.gameObject, true).AddComponent<Text>() };
        Make("AchievementAwardOk", award.gameObject, true).AddComponent<Button>().onClick.AddListener(award.OKButton);

        GrandmaCharacterController grandma = Get<GrandmaCharacterController>();
        grandma.transform.position = new Vector3(34, 1, 0);
        Zone(grandma.GrandmaQuestTrigger, 34);
        Zone(grandma.CharacterAnimator, 34);
        // Her place is three cells wide, and the dog walks through it.
        foreach (BoxCollider2D box in grandma.GetComponentsInChildren<BoxCollider2D>(true))
        {
            box.isTrigger = true;
            box.size = new Vector2(3, 1);
        }
        grandma.GrandmaQuestTrigger.progressBarAchievement.action.AddListener(achievements.ShowWindow);
        Add<QuestDogAnalizer>(Get<DogBehaviour>().gameObject);
    }

    // The comeback reminders' days; the social sticker (hidden until its countdown ends) and the social
    // window's share, rate and cancel buttons, each of which closes the window first; the achievements
    // window's button to the Play Games panel.
    static void Social()
    {
        Get<PushNotifyController>().daysForNotify = new[] { 1, 3, 7 };
        SocialWindowsController social = Get<SocialWindowsController>();
        DonatPopup shop = Get<DonatPopup>();
        social.sticker.name = "SocialSticker";
        social.sticker.AddComponent<Button>().onClick.AddListener(social.OnStickerClick);
        social.sticker.SetActive(false);
        UniversalSocialWindow window = social.window;
        Button share = Make("SocialShare", window.fbContent, true).AddComponent<Button>();
        Button rate = Make("SocialRate", window.rateContent, true).AddComponent<Button>();
        Button cancel = Make("SocialCancel", window.gameObject, true).AddComponent<Button>();
        foreach (Button button in new[] { share, rate, cancel })
            button.onClick.AddListener(() => window.gameObject.SetActive(false));
        share.onClick.AddListener(shop.Share);
        rate.onClick.AddListener(shop.RateUs);
        cancel.onClick.AddListener(social.WindowCancel);
        window.gameObject.SetActive(false);
        Make("PlayGamesAchievements", Get<AchievementWindow>().gameObject, true).AddComponent<Button>().onClick.AddListener(Get<GameCenterController>().ShowAchievementsPanel);
    }

    // A round stone falls through a dug cell without touching the blocks beside it. The chest's trigger
    // reaches the dog standing in the room above the chest; its bar is a copy of the controller's, made
    // when first shown; its cloud is a part of its own, shown while the dog is there without the key. A
    // box stays in its block until digging wakes it.
    static void StonesAndChests()
    {
        Get<StonesController>().RoundStone.GetComponent<CircleCollider2D>().radius = 0.45f;
        ChestBehaviour chest = Get<ChestController>().chestsPrefabs[0];
        ChestProgressBarTrigger trigger = chest.progressBarTrigger;
        trigger.ChestBehaviour = chest;
        Object.DestroyImmediate(trigger.progressBar.gameObject);
        trigger.progressBar = null;
        BoxCollider2D zone = trigger.gameObject.AddComponent<BoxCollider2D>();
        zone.isTrigger = true;
        zone.offset = new Vector2(0, 1);
        chest.CloudAnimation = (Animator)Add(Make("Cloud", chest.gameObject), typeof(Animator), false);
        chest.CloudAnimation.gameObject.SetActive(false);
        foreach (BoxBehaviour box in Get<ChestController>().boxesPrefabs)
            box.GetComponent<Rigidbody2D>().isKinematic = true;
    }

    // The bag's slots in the item panel, each a button that uses its item or asks to unlock it (a lock
    // shown while locked), the unlock prices; the kennel chest window with a slot for each bag and chest
    // place, opened by its kennel sticker and closed by its button.
    static void Inventory()
    {
        ItemPanelController panel = Get<ItemPanelController>();
        foreach (InventoryElement element in panel.elements)
        {
            element.gameObject.AddComponent<Button>().onClick.AddListener(() => panel.OnClick(element));
            element.blockGO = new[] { Make("Lock", element.gameObject, true) };
        }
        Get<InventoryItemsController>().crystalsForUnlockBlock = new[] { 0, 0, 0, 5, 10, 15 };
        ChestWindow window = Get<ChestController>().chestWindow;
        window.bagSlots = Slots<ChestWindowBagSlot>("Bag", InventoryItemsController.MAX_ITEMS_IN_INVENTORY, window);
        window.chestSlots = Slots<ChestWindowElement>("Chest", InventoryItemsController.MAX_ITEMS_IN_CHEST, window);
        Get<MultipleTrigger>().Animators.Add(Sticker("KennelChest", Get<MultipleTrigger>().gameObject, window.Show));
        Make("KennelChestClose", window.gameObject, true).AddComponent<Button>().onClick.AddListener(() => window.gameObject.SetActive(false));
        window.gameObject.SetActive(false);
    }

    // The chest window's slots of one side, each showing its item's icon (the prefab's copy) that is
    // dragged from it; the count label sits in a box that the slot removes.
    static T[] Slots<T>(string side, int count, ChestWindow window) where T : AbstractChestDropSlot
    {
        GameObject icon = EngineHost.MarkPrefab(new GameObject(side + "Item", typeof(RectTransform), typeof(CanvasGroup)));
        ((ChestWindowDraggableObject)Add(icon, typeof(ChestWindowDraggableObject), false)).parentForDrag = window.transform;
        T[] slots = new T[count];
        for (int i = 0; i < count; i++)
        {
            T slot = slots[i] = (T)Add(Make(side + "Slot" + i, window.gameObject, true), typeof(T), false);
            slot.slotNumber = i;
            // The bag's places in a row, the chest's in rows of five above it.
            slot.transform.localPosition = slot is ChestWindowBagSlot ? new Vector3(i, 0, 0) : new Vector3(i % 5, 1 + i / 5, 0);
            slot.lbl_count = Make("Count", Make("CountBox", slot.gameObject, true), true).AddComponent<Text>();
            if (slot is ChestWindowBagSlot)
                slot.blockGO = new[] { Make("Lock", slot.gameObject, true) };
            slot.itemPrefab = icon;
        }
        // A slot gets its icon when an item comes in.
        WireAll();
        foreach (T slot in slots)
        {
            Object.DestroyImmediate(slot.currentItem.gameObject);
            slot.currentItem = null;
        }
        return slots;
    }

    // The daily bonus: a chest on the surface by the kennel or at the home's door (never where the dog
    // stands), whose zone's bar opens it; its opening clip shows the shop's bonus page, whose button
    // gives the day's award: eleven days of coins and goods, then gold. The roll: its zone (x 12), open
    // once a ball was found, opens the roll window, whose Roll button shows the winning slot's prize on
    // the award screen; the prize is given as the screen closes, after its show clip lets it close. A
    // video gives a free ball.
    static void BonusAndRoll(GameObject world)
    {
        InventoryItemsController inventory = Get<InventoryItemsController>();
        AbstractItem coins = inventory.RandomDefaultItem, crystals = inventory.crystalItem;
        AbstractItem tnt = Resources.Load<GameObject>("Items/TNT").GetComponent<AbstractItem>();
        inventory.GoldAsGood.useableItem = coins;
        DailyBonusController daily = Get<DailyBonusController>();
        daily.coordinates = new[] { new Vector2(21.5f, 22.5f), new Vector2(24.5f, 25.5f) };
        daily.transform.position = new Vector3(0, 1, 0);
        Zone(daily.trigger, 0);
        daily.trigger.progressBar.action.AddListener(daily.Open);
        daily.Award = new DailyBonusAwrdEntry[DailyBonusController.MAX_DAY];
        for (int day = 0; day < daily.Award.Length; day++)
            daily.Award[day] = new DailyBonusAwrdEntry { item = day % 2 == 0 ? coins : crystals, count = day % 2 == 0 ? 100 + 50 * day : 1 + day / 4 };
        daily.Award[1].item = tnt;
        // A beacon while one is not had; on the fifth to tenth days a wear while it is not had (Boots,
        // Parachute, Bib, Headlamp, Backpack, Gloves), else the day's coins or crystals.
        daily.Award[3].beacon = true;
        for (int day = 4; day < 10; day++)
        {
            daily.Award[day].wear = true;
            daily.Award[day].wearBuff = Get<WearController>().wears[day - 3].buff;
        }
        daily.goldCountAfterMAXDAY = 1000;
        AnimationClip open = new AnimationClip("ChestOpen", 0.5f);
        open.AddEvent(new AnimationEvent { functionName = "ChangeIcon", time = 0.5f });
        daily.animator.AddClip(open, "ChestOpen");
        daily.animator.clip = open;
        daily.animator.playAutomatically = false;

        RollController roll = Get<RollController>();
        roll.sticker.SetActive(false);
        AbstractItem[] prizes = { coins, crystals, tnt };
        int[] counts = { 50, 1, 1 }, borders = { 0, 50, 80, 100 };
        RollWindowController window = Add<RollWindowController>(Make("RollWindow", world, true));
        window.slotIcons = new Image[prizes.Length];
        window.slotCounts = new Text[prizes.Length];
        for (int i = 0; i < prizes.Length; i++)
        {
            int n = counts[i];
            // The prize grows with the dog's level (the mean of its upgrades, 0 to 4).
            roll.slotContent.Add(new SlotAllContentEntry
            {
                itemsByLevel = Enumerable.Repeat(prizes[i], 5).ToArray(), countByLevel = Enumerable.Range(1, 5).Select(level => n * level).ToArray(),
                winProbabilityMinBorder = borders[i], winProbabilityMaxBorder = borders[i + 1],
            });
            window.slotIcons[i] = Make("SlotIcon" + i, window.gameObject, true).AddComponent<Image>();
            window.slotCounts[i] = Make("SlotCount" + i, window.gameObject, true).AddComponent<Text>();
        }
        window.rollButton = Make("Roll", window.gameObject, true).AddComponent<Button>();
        window.rollButton.onClick.AddListener(window.Roll);
        Make("RollVideo", window.gameObject, true).AddComponent<Button>().onClick.AddListener(window.ShowVideo);
        Make("RollClose", window.gameObject, true).AddComponent<Button>().onClick.AddListener(() => window.gameObject.SetActive(false));
        window.gameObject.SetActive(false);
        RollTrigger trigger = (RollTrigger)Add(Make("RollTrigger", world), typeof(RollTrigger), false);
        Zone(trigger, 12);
        WireAll();
        trigger.progressBar.action.AddListener(() => window.gameObject.SetActive(true));
        // The award screen's show clip: at its start it closes the screen (once closing was cleared, as
        // the clip plays backwards to close), at its end it clears closing.
        AnimationClip show = new AnimationClip("Show", 0.5f);
        show.AddEvent(new AnimationEvent { functionName = "Close", time = 0 });
        show.AddEvent(new AnimationEvent { functionName = "ChangeClosing", time = 0.5f });
        Get<InterfaceController>().awardScreen.animator.AddClip(show, "Show");
    }

    // The death screen: the revive button with its price, the countdown and the heal screen, hidden
    // until the countdown shows them; the revive's base price in crystals by the paid revives so far.
    static void Death()
    {
        DeathContoller death = Get<DeathContoller>();
        death.Button.name = "ReviveButton";
        death.Button.gameObject.AddComponent<Button>().onClick.AddListener(death.InstantRessurect);
        death.respCost.transform.SetParent(death.Button.transform, false);
        death.TimeText.transform.SetParent(death.timerResp.transform, false);
        death.Button.gameObject.SetActive(false);
        death.timerResp.gameObject.SetActive(false);
        death.healScreen.gameObject.SetActive(false);
        death.RevivePrice = new[] { 4, 6, 8, 10 };
        // The no-gold cloud is shown by its code: while it shows, a revive that can't be paid opens no shop.
        Get<InterfaceController>().noGoldCloud.gameObject.SetActive(false);
    }

    // Enemies and traps. An in-cell enemy (one in a block of each layer below the third) wakes as the
    // dog digs it out, chases the dog and bites as the trigger round it meets the dog; a bite of any
    // enemy costs 10 health. The enemies' bodies are small enough to reach the points of their paths,
    // which lie 0.3 above the middles of the cells.
    static void Enemies(GameObject world)
    {
        EnemiesController enemies = Get<EnemiesController>();
        IncellEnemyBehaviour cell = enemies.cellEnemyPrefab.GetComponent<IncellEnemyBehaviour>();
        cell.speed = 1.5f;
        cell.AttackDamage = 10;
        cell.GetComponent<BoxCollider2D>().size = new Vector2(0.4f, 0.4f);
        Trigger(cell.attackTrigger, cell, "Attack", 0.8f);

        // A shell enemy sleeps in its shell in a cell dug for it (one a layer below the third): the
        // dog coming near wakes it, the shell's jump raises the event that lets the body out.
        GameObject shell = Prefab("ShellEnemy", typeof(BoxCollider2D), typeof(Rigidbody2D), typeof(ShellEnemyAnimator), typeof(ShellEnemyBehaviour));
        ShellEnemyBehaviour shellEnemy = shell.GetComponent<ShellEnemyBehaviour>();
        shellEnemy.AttackDamage = 10;
        BoxCollider2D shellBody = shell.GetComponent<BoxCollider2D>();
        shellBody.size = new Vector2(0.4f, 0.4f);
        shellBody.offset = new Vector2(0, 0.25f);
        enemies.shellEnemyPrefa = shell;
        foreach (GroundLayer layer in Get<MapController>().layers)
            layer.ShellEnemyCount = layer.startDepth > 10 ? 1 : 0;
        WireAll();
        Trigger(shellEnemy.AttackTrigger, shellEnemy, "Attack", 0.8f);
        Trigger(shellEnemy.awakeTrigger, shellEnemy, "", 1f);
        Spine.Unity.SkeletonAnimation shellAnimation = ((ShellEnemyAnimator)shellEnemy.animator).shellAnimation;
        shellAnimation.skeletonDataAsset = new Spine.Unity.SkeletonDataAsset();
        shellAnimation.skeletonDataAsset.GetSkeletonData(true).AddAnimation("Jump(Shell)", 1).AddEvent("Jump", 0.5f);
        ((ShellBehaviour)Add(shellAnimation.gameObject, typeof(ShellBehaviour), false)).enemy = shellEnemy;
        CircleCollider2D shellTrigger = shellAnimation.gameObject.AddComponent<CircleCollider2D>();
        shellTrigger.isTrigger = true;
        shellTrigger.radius = 1;

        // A line enemy crawls to and fro along a run of template cells ('L': the room over the chest,
        // three cells): seven cells of which the run's are shown, a zone round them that wakes it as
        // the dog enters and lulls it as the dog leaves, and its bite.
        LineOfLineEnemy line = Prefab("LineEnemy", typeof(BoxCollider2D), typeof(LineOfLineEnemy)).GetComponent<LineOfLineEnemy>();
        line.GetComponent<BoxCollider2D>().isTrigger = true;
        line.cells = new GameObject[7];
        for (int i = 0; i < line.cells.Length; i++)
        {
            line.cells[i] = Make("Cell" + i, line.gameObject);
            line.cells[i].transform.localPosition = new Vector3(i, 0, 0);
            line.cells[i].AddComponent<SpriteRenderer>();
            Make("End", line.cells[i]).SetActive(false);
        }
        line.cellMargin = 0.5f;
        line.enemy = (LineEnemyBehaviour)Add(Make("Enemy", line.gameObject), typeof(LineEnemyBehaviour), false);
        Add(line.enemy.gameObject, typeof(LineEnemyAnimator), false);
        line.enemy.transform.localPosition = new Vector3(line.cells.Length / 2, 0, 0);
        line.enemy.line = line;
        line.enemy.AttackDamage = 10;
        Trigger((EnemyTrigger)Add(line.gameObject, typeof(EnemyTrigger), false), line.enemy, "WakeUp", 0).OnExitMethod = "Sleep";
        Trigger((EnemyTrigger)Add(Make("AttackTrigger", line.enemy.gameObject), typeof(EnemyTrigger), false), line.enemy, "Attack", 0.6f);
        enemies.lineprefab = line.gameObject;
        GenerateTemplate room = Get<MapController>().layers[2].chestTemplate;
        for (int x = 0; x < room.SizeX; x++)
            room.SetTileValue(x, 0, GenerateTemplateDesignations.L);
        Traps(world);
    }

    // The traps that the scene held. Under the east end, three cells down: an idol (x 50) that shoots
    // poison arrows to the left every 10 s (the ground stops them until the dog digs the row open), and
    // one (x 47) whose cloud poisons the cells round it at times. At the west end of the surface: a
    // block going up and down at x 5.5 that bars the way while down, and a stone that rolls from x 1.5
    // to 4.5 again and again and hurts the dog it hits.
    static void Traps(GameObject world)
    {
        NorbeLor.EnemyObject.Idol.PoisonArrowIdol arrows = Add<NorbeLor.EnemyObject.Idol.PoisonArrowIdol>(Make("PoisonArrowIdol", world));
        arrows.transform.position = new Vector3(50, -3, 0);
        arrows.shootPoint = Make("ShootPoint", arrows.gameObject).transform;
        arrows.shootPoint.localPosition = new Vector3(-0.8f, 0, 0);
        arrows.SetOption(new Dictionary<string, object> { { "graphicVector", NorbeLor.EnemyObject.Idol.GraphicVector.left }, { "moveVector", Bullet.BulletMoveVector.left } });
        PoisonBullet arrow = Prefab("PoisonArrow", typeof(Rigidbody2D), typeof(CircleCollider2D), typeof(PoisonBullet)).GetComponent<PoisonBullet>();
        arrow.GetComponent<Rigidbody2D>().isKinematic = true;
        arrow.GetComponent<CircleCollider2D>().isTrigger = true;
        arrow.GetComponent<CircleCollider2D>().radius = 0.15f;
        arrow.timeActive = 3;
        arrow.timeDeltaDamage = 1;
        arrow.damageValue = 2;
        arrows.prefab = arrow.gameObject;

        NorbeLor.EnemyObject.Idol.PoisonCloudIdol cloud = Add<NorbeLor.EnemyObject.Idol.PoisonCloudIdol>(Make("PoisonCloudIdol", world));
        cloud.transform.position = new Vector3(47, -3, 0);
        cloud.damageValue = 2;
        cloud.damageRegion = (TriggerHelper)Add(Make("DamageRegion", cloud.gameObject), typeof(TriggerHelper), false);
        cloud.boxCollider2D = cloud.damageRegion.gameObject.AddComponent<BoxCollider2D>();
        cloud.boxCollider2D.isTrigger = true;
        cloud.boxCollider2D.size = new Vector2(3, 1);
        WireAll();
        cloud.textActive.SetActive(false);

        NorbeLor.EnemyObject.MoveBlock.MoveBlock gate = Add<NorbeLor.EnemyObject.MoveBlock.MoveBlock>(Make("MoveBlock", world));
        gate.startPoint = new Vector2(5.5f, 2.6f);
        gate.endPoint = new Vector2(5.5f, 1.1f);
        gate.transform.position = gate.startPoint;
        gate.speedMove = 1;
        Add<Rigidbody2D>(gate.gameObject).gravityScale = 0;
        Add<BoxCollider2D>(gate.gameObject).size = new Vector2(0.9f, 0.9f);

        NorbeLor.EnemyObject.BlockGenerator.BlockGenerator generator = Add<NorbeLor.EnemyObject.BlockGenerator.BlockGenerator>(Make("BlockGenerator", world));
        generator.startBlock = Make("StartBlock", generator.gameObject).transform;
        generator.startBlock.position = new Vector3(1.5f, 1.05f, 0);
        generator.endBlock = Make("EndBlock", generator.gameObject).transform;
        generator.endBlock.position = new Vector3(4.5f, 1.02f, 0);
        GameObject stone = Make("RollStone", generator.gameObject);
        stone.transform.position = generator.startBlock.position;
        Add<Rigidbody2D>(stone);
        Add<CircleCollider2D>(stone).radius = 0.4f;
        NorbeLor.EnemyObject.BlockGenerator.MoveBlock roll = Add<NorbeLor.EnemyObject.BlockGenerator.MoveBlock>(stone);
        roll.startPoint = generator.startBlock;
        roll.endPoint = generator.endBlock;
        roll.speedMove = 2;
        roll.torqueSpeed = 10;
        roll.damageValue = 10;
        generator.rollStone = stone.transform;
    }

    // An enemy's trigger that calls the enemy's method as the dog enters: a circle round its object
    // (radius 0: the object's own collider).
    static EnemyTrigger Trigger(EnemyTrigger trigger, AbstractEnemyBehaviour enemy, string method, float radius)
    {
        if (radius > 0)
        {
            CircleCollider2D circle = trigger.gameObject.AddComponent<CircleCollider2D>();
            circle.isTrigger = true;
            circle.radius = radius;
        }
        trigger.enemy = enemy;
        trigger.method = method;
        return trigger;
    }

    // The portal at x 44: its bar places the parts in the bag on their ground slots (one a part, in the
    // order of the prefabs), the full portal hidden until the last one; the sticker that shows a part in
    // the bag; the portal comics' keys and frames (a picture, caption and voice each).
    static void Portal()
    {
        PortalController portal = Get<PortalController>();
        portal.transform.position = new Vector3(44, 1, 0);
        Get<PortalTrigger>().progressBar.action.AddListener(portal.OnTrigger);
        portal.PartsOnGround = new GameObject[portal.partsPrefabs.Count];
        for (int i = 0; i < portal.PartsOnGround.Length; i++)
            portal.PartsOnGround[i] = Make("PortalPlace" + (i + 1), portal.gameObject);
        portal.fullPortalSprite.SetActive(false);
        portal.sticker = (Animation)Add(Make("PortalSticker", portal.gameObject, true), typeof(Animation), false);
        portal.sticker.gameObject.SetActive(false);
        for (int n = 3; n <= 5; n++)
        {
            UniversalComics comics = Resources.Load<GameObject>(ComicsController.COMICSES_PATH + "/" + n + "/ComicsPrefab").GetComponent<UniversalComics>();
            comics.key = "comics_" + n;
            comics.frames = new UniversalComics.Frame[3];
            for (int i = 0; i < comics.frames.Length; i++)
                comics.frames[i] = new UniversalComics.Frame { sprite = comics.images[i], text = "Comics." + n + "." + (i + 1), voiceSound = comics.clips[i] };
        }
    }

    // The tunnel: a pair of gates of one type on the surface at x 8 and x 48, registered (a resumed game
    // loads the saved pair instead), each with a zone three cells wide at the dog's standing height;
    // standing in one fills the manager's bar, which buys the type the first time (100 gold) and then
    // sends the dog to the other gate.
    static void Tunnels()
    {
        NorbeLor.Tunnel.TunnelsController tunnels = Get<NorbeLor.Tunnel.TunnelsController>();
        BoxCollider2D zone = tunnels.prefab.GetComponent<NorbeLor.Tunnel.TunnelBehaviour>().playerChecker.gameObject.AddComponent<BoxCollider2D>();
        zone.isTrigger = true;
        zone.size = new Vector2(3, 1);
        tunnels.price = 100;
        foreach (float x in new[] { 8f, 48f })
            tunnels.AddGate(tunnels.Spawn(x, 1.02f).GetComponent<NorbeLor.Tunnel.TunnelBehaviour>());
    }

    // The parts that the scene held set up in their own way, once every field is filled.
    static void Parts()
    {
        foreach (Component c in made)
        {
            if (c is RaycastDisabler)
                c.gameObject.AddComponent<CanvasGroup>();
            if (Window(c.GetType()))
                c.gameObject.SetActive(false);
            // A bar shows and hides its own object, hidden until its trigger shows it the first time.
            ProgressBarController bar = c as ProgressBarController;
            if (bar != null)
            {
                bar.progressBar = bar.gameObject;
                bar.disableOnStart = false;
                bar.gameObject.SetActive(false);
            }
            if (c is BalloonController)
                ((BalloonController)c).particles.gameObject.AddComponent<ParticleRenderer>();
            if (c is KennelSticker)
                ((KennelSticker)c).animationName = "Sticker";
            Animation animation = c as Animation;
            if (animation != null)
                foreach (string clip in Clips)
                    if (animation[clip] == null)
                        animation.AddClip(Clip(clip), clip);
            Animator animator = c as Animator;
            if (animator != null)
            {
                foreach (string state in States)
                    animator.AddState(state, Clip(state));
                animator.AddTransition("Show", "Shown");
                animator.AddTransition("Hide", "Hidden");
            }
        }
    }

    /// <summary>The legacy animations' clips that the code plays by name.</summary>
    static readonly string[] Clips =
    {
        "Bowl", "ChangeStatus", "ChestOpen", "Close", "CloseTurnQuestWindow", "CloudAnim", "CloudAnimReverse",
        "GetItemAnim", "HideByLight", "In", "KeyStickerClickAnim", "Open", "Out", "RespButtonBlink",
        "SetPartOfTeleportAnim", "Show", "ShowButton", "ShowByLight", "Sticker",
    };

    /// <summary>The animator states that the code plays by name; the first is where an animator starts.</summary>
    static readonly string[] States =
    {
        "Shown", "Show", "Hide", "Hidden", "Open", "Close", "In", "Out", "CloudAnim", "CloudAnimReverse",
        "universalStatUp", "ScareStatAnim", "DamageStatAnim", "KeyStickerLayoutAnim", "KeyStickerLayoutAnimRevers",
        "KeyStickerClickAnim", "RespButtonBlink", "TutorialTextScale", "TutorialReverseScale", "ShowButton",
        "ShowBeaconAnim", "HideBeaconAnim", "BuyOpen", "BuyClose", "CloseTurnQuestWindow", "AddItem",
    };

    // Half a second, with the events that the code waits for at its start and end.
    static AnimationClip Clip(string name)
    {
        AnimationClip clip = new AnimationClip(name, 0.5f, false);
        if (name == "GetItemAnim")
            clip.AddEvent(new AnimationEvent { functionName = "Action", time = 0.25f });
        if (name == "TutorialReverseScale")
            clip.AddEvent(new AnimationEvent { functionName = "OnEndReverseScale", time = 0.5f });
        if (name == "Sticker")
        {
            clip.AddEvent(new AnimationEvent { functionName = "OnStartTrigger", time = 0f });
            clip.AddEvent(new AnimationEvent { functionName = "OnEndTrigger", time = 0.5f });
        }
        return clip;
    }

    // An upgrade table and its button in the upgrade window.
    static void Upgrade(string name, UpgradeWindowPanel upgrade, params float[] maxValues)
    {
        upgrade.MaxValues = maxValues;
        Make("Upgrade" + name, upgrade.gameObject, true).AddComponent<Button>().onClick.AddListener(upgrade.Upgrade);
    }

    // A popup window: the scene holds it hidden until it is shown.
    static bool Window(Type type)
    {
        for (; type != null; type = type.BaseType)
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(AbstractWindow<>))
                return true;
        return false;
    }

    // A place on the surface that the dog walks into: a trigger a cell wide.
    static void Zone(Component zone, float x)
    {
        zone.transform.position = new Vector3(x, 1, 0);
        zone.gameObject.AddComponent<BoxCollider2D>().isTrigger = true;
    }

    static T Get<T>() where T : Component
    {
        return (T)held[typeof(T)];
    }

    // A block. A filled one: a trigger over its cell that the neighbour checks find, and a solid part
    // that the dog stands on. An empty one is open: rays and the checks pass through it. A top one (a
    // hole in the surface): a trigger over its cell that takes the lid away while the dog is in it, and
    // the lid at the surface's height, whose edges are made straight when a neighbour is a hole too.
    static T Block<T>(string name) where T : BlockController
    {
        GameObject go = Prefab(name, typeof(SpriteRenderer), typeof(T));
        go.layer = LayerMask.NameToLayer("Map");
        T block = go.GetComponent<T>();
        if (typeof(T) == typeof(EmptyBlockController))
            return block;
        go.AddComponent<BoxCollider2D>().isTrigger = true;
        if (block is FilledBlockController)
            (block as FilledBlockController).collider = Solid("Collider", go, -0.5f, 0.5f, -0.5f, 0.5f);
        TopBlockController top = block as TopBlockController;
        if (top != null)
        {
            go.AddComponent<TriggerBehaviour>().Target = go;
            top.leftCollider = Solid("LeftCollider", go, -0.5f, -0.25f, 0.5f, 0.62f);
            top.rightCollider = Solid("RightCollider", go, 0.25f, 0.5f, 0.5f, 0.62f);
            top.leftColliderWithoutRotation = Solid("LeftColliderWithoutRotation", go, -0.5f, -0.25f, 0.5f, 0.62f);
            top.rightColliderWithoutRotation = Solid("RightColliderWithoutRotation", go, 0.25f, 0.5f, 0.5f, 0.62f);
            top.leftColliderWithoutRotation.gameObject.SetActive(false);
            top.rightColliderWithoutRotation.gameObject.SetActive(false);
            top.colliders = new[] { Solid("Lid", go, -0.25f, 0.25f, 0.5f, 0.62f), top.leftCollider, top.rightCollider };
        }
        return block;
    }

    // A solid box of a block on the map's layer, from x0 to x1 and y0 to y1 of its cell.
    static Collider2D Solid(string name, GameObject block, float x0, float x1, float y0, float y1)
    {
        GameObject go = Make(name, block);
        go.layer = block.layer;
        BoxCollider2D box = go.AddComponent<BoxCollider2D>();
        box.offset = new Vector2((x0 + x1) / 2, (y0 + y1) / 2);
        box.size = new Vector2(x1 - x0, y1 - y0);
        return box;
    }

    // An item of the registry that InventoryItemsController loads from Resources "Items".
    static T Goods<T>(string name, string guid) where T : AbstractItem
    {
        GameObject go = Prefab(name, typeof(GuidForObject), typeof(T));
        go.GetComponent<GuidForObject>().ItemGUIDString = guid;
        T item = go.GetComponent<T>();
        item.Name = name;
        Resources.Register("Items/" + name, go);
        return item;
    }

    // A plain wear (no art) with its buff.
    static WearBehaviour Wear(string name, int n, BuffType buff)
    {
        WearBehaviour wear = Goods<WearBehaviour>(name, "6f1c2a0e-060" + n + "-4000-8000-00000000060" + n);
        wear.buff = buff;
        return wear;
    }

    static void Comics<T>(int folder) where T : AbstractComics
    {
        GameObject go = EngineHost.MarkPrefab(new GameObject("Comics" + folder, typeof(RectTransform)));
        go.AddComponent<Image>();
        T comics = (T)Add(go, typeof(T), false);
        comics.images = new Image[6];
        comics.clips = new AudioClip[6];
        for (int i = 0; i < 6; i++)
        {
            comics.images[i] = Make("Picture" + i, go, true).AddComponent<Image>();
            comics.clips[i] = new AudioClip { name = "Voice" + i };
        }
        Resources.Register(ComicsController.COMICSES_PATH + "/" + folder + "/ComicsPrefab", go);
    }

    static ItemBehaviour Item(string name, string guid, Type type = null)
    {
        GameObject go = Prefab(name, typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(Rigidbody2D), typeof(GuidForObject), type ?? typeof(ItemBehaviour));
        go.GetComponent<GuidForObject>().ItemGUIDString = guid;
        ItemBehaviour item = go.GetComponent<ItemBehaviour>();
        // The picture flies to the bag with its own animation, whose event reaches the trigger put beside it.
        item.SpriteRenderer = Make("Sprite", go).AddComponent<SpriteRenderer>();
        item.Animation = (Animation)Add(item.SpriteRenderer.gameObject, typeof(Animation), false);
        item.PickupTrigger = Make("PickupTrigger", go);
        item.PickupTrigger.AddComponent<CircleCollider2D>().isTrigger = true;
        item.PickupTrigger.AddComponent<ItemPickupTrigger>();
        return item;
    }

    // A prefab: kept out of the scene, copied by Instantiate; its fields are filled like the scene's.
    static GameObject Prefab(string name, params Type[] types)
    {
        GameObject go = EngineHost.MarkPrefab(new GameObject(name));
        foreach (Type type in types)
            Add(go, type, false);
        return go;
    }

    static Sprite[] Sprites(string prefix, int count)
    {
        Sprite[] sprites = new Sprite[count];
        for (int i = 0; i < count; i++)
            sprites[i] = new Sprite { name = prefix + i };
        return sprites;
    }

    static GameObject Make(string name, GameObject parent, bool ui = false)
    {
        GameObject go = ui ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
        if (parent != null)
            go.transform.SetParent(parent.transform, false);
        return go;
    }

    static T Add<T>(GameObject go) where T : Component
    {
        return (T)Add(go, typeof(T));
    }

    static Component Add(GameObject go, Type type, bool shared = true)
    {
        Component c = go.AddComponent(type);
        if (shared && (type.Assembly == typeof(GameScene).Assembly || type == typeof(Camera)))
            held[type] = c;
        made.Add(c);
        return c;
    }

    // The kinds that a scene field names as a prefab (the start sets those fields itself) or that
    // the game adds at run time.
    static bool Prefab(Type type)
    {
        return typeof(IGuidObject).IsAssignableFrom(type) || typeof(BlockController).IsAssignableFrom(type)
            || type == typeof(GenerateTemplate) || type == typeof(Collection) || type == typeof(AchievementStage);
    }

    // A window or controller (a class with an instance of itself) is one object that every field
    // shares; a bar, sticker or trigger is each field's own.
    static bool Shared(Type type)
    {
        const BindingFlags statics = BindingFlags.Static | BindingFlags.Public | BindingFlags.FlattenHierarchy;
        PropertyInfo p = type.GetProperty("Instance", statics);
        FieldInfo f = type.GetField("instance", statics) ?? type.GetField("Instance", statics);
        return p != null && p.PropertyType == type || f != null && f.FieldType == type;
    }

    // Fills each serialized field left empty, as described at the top.
    static void Wire(Component c)
    {
        for (Type t = c.GetType(); t != null && t.Assembly == typeof(GameScene).Assembly; t = t.BaseType)
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsNotSerialized && !f.IsInitOnly
                    && f.GetValue(c) == null)
                {
                    object value = Default(f.FieldType, f.Name, c);
                    if (value != null)
                        f.SetValue(c, value);
                }
    }

    static object Default(Type type, string name, Component owner)
    {
        if (type == typeof(string))
            return "";
        if (type == typeof(GameObject))
            return Make(name, owner.gameObject);
        if (typeof(Component).IsAssignableFrom(type))
        {
            foreach (KeyValuePair<Type, Component> pair in held)
                if (type.IsAssignableFrom(pair.Key))
                    return pair.Value;
            // A renderer or graphic in a field is a part of its own; any other component is the owner's.
            Component own = typeof(Renderer).IsAssignableFrom(type) || typeof(Graphic).IsAssignableFrom(type)
                ? null : owner.gameObject.GetComponent(type);
            if (own != null)
                return own;
            if (type.Assembly == typeof(GameScene).Assembly)
                return Prefab(type) || type.IsAbstract ? null : Add(Make(name, owner.gameObject, true), type, Shared(type));
            if (type == typeof(Collider2D))
                type = typeof(BoxCollider2D);
            if (type == typeof(Renderer))
                type = typeof(SpriteRenderer);
            // An animation plays on its owner's object, whose scripts hear its events.
            if (type == typeof(Animator) || type == typeof(Animation))
            {
                made.Add(owner.gameObject.AddComponent(type));
                return made[made.Count - 1];
            }
            // The label's LocalizedText is added by the code that sets its key.
            if (type.IsAbstract || type == typeof(LocalizedText))
                return null;
            GameObject child = Make(name, owner.gameObject, type.Namespace == "UnityEngine.UI" || type == typeof(Canvas) || type == typeof(RectTransform));
            if (type == typeof(Transform) || type == typeof(RectTransform))
                return child.transform;
            Component part = child.AddComponent(type);
            made.Add(part);
            return part;
        }
        if (type == typeof(Material))
            return new Material(new Shader { name = name }) { name = name };
        if (type == typeof(AnimationCurve))
            return new AnimationCurve();
        if (typeof(Object).IsAssignableFrom(type))
        {
            if (type.IsAbstract || type.GetConstructor(Type.EmptyTypes) == null)
                return null;
            Object art = (Object)Activator.CreateInstance(type);
            art.name = name;
            return art;
        }
        if (type == typeof(Sprite[]))
            return Sprites(name + "_", 16);
        if (type == typeof(List<Sprite>))
            return new List<Sprite>(Sprites(name + "_", 16));
        if (type.IsArray && type.GetArrayRank() == 1)
            return Array.CreateInstance(type.GetElementType(), 0);
        if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            return Activator.CreateInstance(type);
        if (type.IsClass && type.IsDefined(typeof(SerializableAttribute), false) && type.GetConstructor(Type.EmptyTypes) != null)
            return Activator.CreateInstance(type);
        return null;
    }
}
