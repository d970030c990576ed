// The one scene, built in code as the engine would load it from the scene file: managers, the
// player, the enemy prefab, three fields, pools, every screen, the skin catalog, layers and tags.
// Art is blank placeholders. Objects are named after the field that holds them.
using System.Collections.Generic;
using System.Linq;
using HyperCasual;
using HyperCasual.CrossPromotion;
using HyperCasual.Store.Purchase;
using UnityEngine;
using UnityEngine.UI;
using static Inspector;
using UserSkin = HyperCasual.User.Skin;

/// <summary>
/// Build is the only entry point. The helpers share the assets root and the player field, so Player
/// must run before World, Title and Screens, which all read player.
/// </summary>
static class Scene
{
    /// <summary>
    /// Only layer 8 is put on objects here: the field parts. Layer 9 is only given its name.
    /// </summary>
    const int FieldLayer = 8, BreakingLayer = 9;

    // Prefabs live under an inactive root, outside the running scene, as assets do.
    static Transform assets;
    /// <summary>
    /// Player sets this inside Build. Character setup, the camera, the title and Known lookups all
    /// use it afterwards.
    /// </summary>
    static BallHolderController player;

    public static void Build()
    {
        // Layer names are registered before any object is put on those layers.
        LayerMask.SetLayerName(FieldLayer, "FieldCollider");
        LayerMask.SetLayerName(BreakingLayer, "BreakingField");
        // Objects parented under this inactive root are inactive in the hierarchy. Scene searches
        // and the "click" and "screen" commands never see them.
        assets = Go("Assets", null, active: false).transform;

        // Managers first, in the order the scene file holds them.
        Go<StateManager>("StateManager");
        var rules = Go<GameRuleController>("GameRuleController");
        Go<AdController>("AdController");
        var settings = Go<SettingManager>("SettingManager");
        var score = Go<ScoreManager>("ScoreManager");
        var vip = Go<VipManager>("VipManager");
        var tournament = Go<TournamentManager>("TournamentManager");
        Go<SnowballAchievement>("SnowballAchievement");
        // One blank sprite is made per rank name. Set's conversion turns the sequence into
        // whatever array or list type the icons field has.
        Set(Go<RankIcons>("RankIcons"), "icons", ScoreManager.RankNames.Select(_ => new Sprite()));
        Go<DebugController>("DebugController");
        var pools = Go<PoolManager>("PoolManager");
        var skins = Go<SkinManager>("SkinManager");

        // The skin catalog comes first because the player's setup writes into SkinManager, and the
        // tournament rewards and the title read skins from the returned dictionary.
        var catalog = Skins(skins);
        player = Player(skins);
        // The player is registered before any Fill call. Any empty field typed
        // BallHolderController then receives this player instead of a new child object.
        Known[typeof(BallHolderController)] = player;

        var enemy = Enemy();
        Set(rules, ("player", player), ("EnemyPrefab", enemy), ("enemyNum", 9));
        Set(score, "player", player);
        Set(tournament, "SpecialRewards", new[] { catalog["tournament1_santa"] });
        Pools(pools);
        // This line must follow Pools, because it reads the pool's snowballPrefab. Both the player
        // and the enemy prefab hold that same SnowBall.
        foreach (var c in new[] { player, enemy }) Set(c, "snowBallPrefab", Get(pools, "snowballPrefab"));
        Fields();
        World();

        // Every screen below is a child of this plain root object.
        var canvas = Go("Canvas").transform;
        Title(canvas, catalog, vip);
        // SnowParticles becomes a new root object. The "OFF" list is an empty array rather than
        // null.
        Set(settings, ("enableVipRoute", true),
            ("offWhenBatterySaverON", new[] { Go("SnowParticles") }),
            ("offWhenBatterySaverOFF", new GameObject[0]));
        Screens(canvas);
        // Clashes are resolved last because PrefixClashes only sees objects registered so far and
        // then clears the list. Every Fill and Named call has to come before it.
        PrefixClashes();
    }

    // The "Character" catalog: the free default skin, one per achievement that SnowballAchievement
    // connects, and their Model prefabs; SkinManager picks enemy skins from the same prefabs.
    static readonly string[] SkinNames =
    {
        "default", "champion", "champTotal10", "champTotal30", "champTotal50", "champTotal100", "champTotal200",
        "findHiddenButton", "Kill4In1Game", "Kill6In1Game", "BlowDistanceTotal10000", "KillTotal50", "KillTotal100",
        "KillTotal300", "KillTotal1000", "loginTommorow", "loginContinue7", "Rank1Silver", "Rank2Gold", "Rank3Diamond",
        "Rank4Expert", "Rank5Master", "Rank6Legend", "Rank6Legend2", "Rank6Legend3", "run100m", "run1000m",
        "run10000m", "x2Snowball", "x4Snowball", "tournament1_santa", "_vip_gold",
    };
    /// <summary>
    /// These three skins get CanChangeColor false. Every other skin can be recoloured.
    /// </summary>
    static readonly string[] FixedColour = { "findHiddenButton", "tournament1_santa", "_vip_gold" };

    /// <summary>
    /// Skin i gets Colours[i % 8]. For example, "champTotal10" at index 2 is orange, and index 8,
    /// "champTotal200"... wraps back to white. The same array becomes SkinManager.Colors.
    /// </summary>
    static readonly Color[] Colours =
    {
        Color.white, Color.red, new Color(1f, 0.5f, 0f), Color.yellow, Color.green, Color.cyan, Color.blue, Color.magenta,
    };

    static Dictionary<string, SkinData> Skins(SkinManager skins)
    {
        var data = new Dictionary<string, SkinData>();
        var list = new List<UserSkin>();
        var models = new List<Model>();
        for (int i = 0; i < SkinNames.Length; i++)
        {
            var name = SkinNames[i];
            // Each skin's model lives under the inactive assets root. It gets one tinted material
            // and two wheel children as its trail anchors.
            var model = Go<Model>("Skin_" + name, assets);
            model.gameObject.AddComponent<MeshRenderer>().materials = new[] { Mat(Colours[i % Colours.Length]) };
            Set(model, "trailAnchors", new[] { Go("WheelL", model.transform), Go("WheelR", model.transform) }
                .Select(w => w.transform));
            models.Add(model);

            var sd = ScriptableObject.CreateInstance<SkinData>();
            sd.name = name;
            sd.SkinPrefab = model;
            // Only "_vip_gold" is marked as VIP.
            sd.isForVip = name == "_vip_gold";
            sd.CanChangeColor = !FixedColour.Contains(name);
            data[name] = sd;
            // Group order follows SkinNames. The dictionary is keyed by skin name and is returned
            // for lookups such as "tournament1_santa".
            list.Add(new UserSkin(name, sd));
        }
        // The whole list is registered as one group under the key "Character" on the settings
        // singleton.
        SettingsObject<HyperCasual.User.SkinManager>.Instance.AddSkinGroup(new HyperCasual.User.SkinGroup("Character", list));
        skins.Colors = Colours;
        Set(skins, "SkinPrefabs", models);
        // TitleSkinViewer is created as a new root object.
        Set(skins, "TitleSkinViewer", Go("TitleSkinViewer").transform);
        return data;
    }

    // A character: body, collider, hold anchor in front, rescue arm (hidden), input.
    static BallHolderController Character(string name, Transform parent)
    {
        // The player and the enemy prefab both come from this builder, so both carry the "Player"
        // tag.
        var go = Go(name, parent);
        go.tag = "Player";
        go.AddComponent<Rigidbody>();
        var col = go.AddComponent<SphereCollider>();
        // The sphere's centre is raised by its radius, so its bottom sits at the object's origin:
        // 0.5 - 0.5 = 0.
        col.center = new Vector3(0f, 0.5f, 0f);
        col.radius = 0.5f;
        var c = go.AddComponent<BallHolderController>();
        var hold = Go("snowBallHoldPos", go.transform);
        // The hold anchor is 0.7 ahead on local z, just beyond the collider's 0.5 radius.
        hold.transform.localPosition = new Vector3(0f, 0f, 0.7f);
        var arm = Go<RescueArm>("RescueObject", go.transform);
        arm.gameObject.SetActive(false);
        // Set returns its target, so the configured controller is what Character returns.
        return Set(c, ("snowBallHoldPos", hold), ("RescueObject", arm), ("MoveSensitivity", 0.1f),
            ("RotateSensitivity", 0.3f), ("DefScale", 1f));
    }

    static BallHolderController Player(SkinManager skins)
    {
        var p = Character("Player", null);
        var swipe = p.gameObject.AddComponent<SwipeController>();
        // SwipeController is registered before the two Fill calls. Their empty SwipeController
        // fields then get this instance and no new child is made.
        Known[typeof(SwipeController)] = swipe;
        Set(p, "input", swipe);
        Fill(p.gameObject.AddComponent<ShootController>());
        var state = Fill(p.gameObject.AddComponent<PlayerStateController>());
        // SkinManager gets the PlayerStateController that was filled on the player.
        Set(skins, "PlayerState", state);
        // The crown sits 1.5 above the player's origin.
        Go<CrownMover>("Crown", p.transform).transform.localPosition = new Vector3(0f, 1.5f, 0f);
        var director = Go<InputDirector>("InputDirector", p.transform);
        Set(director, ("target", p.transform), ("input", swipe));
        return p;
    }

    static BallHolderController Enemy()
    {
        // The enemy is built under assets, so it exists only as an inactive prefab. It is driven
        // by AIInputWrapper and is not put in Known.
        var e = Character("Enemy", assets);
        Set(e, "input", e.gameObject.AddComponent<AIInputWrapper>());
        return e;
    }

    static void Pools(PoolManager pools)
    {
        // Pool prefabs sit under the inactive assets root: a physical snowball, two particle
        // effects and a wheel trail.
        var ball = Go("SnowBall", assets);
        ball.AddComponent<Rigidbody>();
        ball.AddComponent<SphereCollider>();
        ball.AddComponent<MeshRenderer>().materials = new[] { Mat(Color.white) };
        var crash = Go("SnowballCrashEffect", assets);
        crash.AddComponent<ParticleSystem>();
        var blow = Go("BlowEffect", assets);
        blow.AddComponent<ParticleSystem>();
        // Components are passed directly, and Convert returns a value unchanged when it already
        // fits the field type.
        Set(pools, ("snowballPrefab", ball.AddComponent<SnowBall>()),
            ("snowballCrashEffectPrefab", crash.AddComponent<ParticleForPool>()),
            ("blowEffectPrefab", blow.AddComponent<ParticleForPool>()),
            ("wheelTrailPrefab", Go<TrailForPool>("WheelTrail", assets)));
    }

    // Three fields: square parts in a grid (each part sits at the field's origin, its collider
    // offset to its cell, as a mesh modelled in place would be), 10 spawn points, and the dead area
    // below.
    static void Fields()
    {
        // The grids hold 64, 63 and 49 parts. Even the smallest has 25 even-numbered cells, so
        // Take(10) yields ten spawn points on every field.
        var sizes = new[] { (cols: 8, rows: 8, cell: 5f), (cols: 9, rows: 7, cell: 5f), (cols: 7, rows: 7, cell: 6f) };
        var fields = new List<Field>();
        for (int n = 0; n < sizes.Length; n++)
        {
            var (cols, rows, cell) = sizes[n];
            var field = Go<Field>("Field" + (n + 1));
            var parts = Go("BreakablePartParent", field.transform).transform;
            var spawns = Go("SpawnPointParent", field.transform).transform;
            var connections = new List<string>();
            var centres = new List<Vector3>();
            for (int r = 0; r < rows; r++)
                for (int c = 0; c < cols; c++)
                {
                    // The grid is centred on the field's origin. With 8 columns of 5, c = 0 gives
                    // (0 - 3.5) * 5 = -17.5 and c = 7 gives 17.5.
                    var centre = new Vector3((c - (cols - 1) / 2f) * cell, 0f, (r - (rows - 1) / 2f) * cell);
                    centres.Add(centre);
                    // The name index r * cols + c is the same numbering that the connection lists
                    // use.
                    var part = Go($"Part{r * cols + c}", parts);
                    part.layer = FieldLayer;
                    var box = part.AddComponent<BoxCollider>();
                    // A box one unit tall, centred 0.5 below the cell centre, has its top face at
                    // y = 0, level with the spawn points.
                    box.center = centre + Vector3.down * 0.5f;
                    box.size = new Vector3(cell, 1f, cell);
                    part.AddComponent<MeshRenderer>().materials = new[] { Mat(Color.white), Mat(Color.white) };
                    var next = new List<int>();
                    // Neighbours are listed as above, below, left, then right, comma-joined with
                    // one entry per part. On the 8×8 field, part 0 gets "8,1" and an inner part
                    // gets four indices.
                    if (r > 0) next.Add((r - 1) * cols + c);
                    if (r < rows - 1) next.Add((r + 1) * cols + c);
                    if (c > 0) next.Add(r * cols + c - 1);
                    if (c < cols - 1) next.Add(r * cols + c + 1);
                    connections.Add(string.Join(",", next));
                }
            // Spawn points spread over the cells, every other one then the rest.
            var order = Enumerable.Range(0, centres.Count).Where(i => i % 2 == 0)
                .Concat(Enumerable.Range(0, centres.Count).Where(i => i % 2 == 1)).Take(10).ToList();
            // On Field1, the ten points fall on cells 0, 2, …, 18, which lie in its first three
            // rows.
            for (int i = 0; i < order.Count; i++)
                Go("SpawnPoint" + i, spawns).transform.localPosition = centres[order[i]];
            Set(field, ("SpawnPointParent", spawns), ("BreakablePartParent", parts), ("connectionSource", connections));
            fields.Add(field);
        }
        // The stages list is filled in order Field1, Field2, Field3.
        Set(Go<FieldManager>("FieldManager"), "stages", fields);

        // The dead area is a tagged trigger 400 wide, spanning y = -7 to y = -5, below every
        // field.
        var dead = Go("DeadArea");
        dead.tag = "DeadArea";
        var trigger = dead.AddComponent<BoxCollider>();
        trigger.isTrigger = true;
        trigger.center = new Vector3(0f, -6f, 0f);
        trigger.size = new Vector3(400f, 2f, 400f);
    }

    // Camera, its rig and states, and the lighting.
    static void World()
    {
        // The rig moves the camera itself; it keeps the title view's direction to the player.
        var camera = Go<Camera>("Camera");
        var rig = camera.gameObject.AddComponent<CameraRig>();
        // The camera and the rig are registered before any Fill, so every empty Camera or
        // CameraRig field receives these two objects.
        Known[typeof(Camera)] = camera;
        Known[typeof(CameraRig)] = rig;
        Set(rig, ("Target", player.transform), ("ratioBySize", 0.3f));
        var state = Go<CameraState>("CameraState");
        var title = new { position = new Vector3(0f, 6f, -7f), rotation = new Vector3(40f, 0f, 0f), fov = 50f };
        var game = new { position = new Vector3(0f, 14f, -12f), rotation = new Vector3(50f, 0f, 0f), fov = 60f };
        foreach (var (field, s) in new[] { ("InTitleSetting", title), ("InGameSetting", game) })
        {
            // An existing CameraSetting is reused. Otherwise the private nested type is created by
            // reflection, and Set can write its fields because Field also searches non-public
            // ones.
            var setting = Get(state, field) ?? System.Activator.CreateInstance(
                typeof(CameraState).GetNestedType("CameraSetting", System.Reflection.BindingFlags.NonPublic));
            Set(setting, ("position", s.position), ("rotation", s.rotation), ("FieldOfView", s.fov));
            // Writing the setting back is needed when it was newly created. Otherwise the field
            // would stay null.
            Set(state, field, setting);
        }
        Set(state, ("Player", player), ("camera", camera), ("cameraRig", rig));

        var lighting = Go<LightingController>("LightingController");
        // The light is a child of the controller. Water and trail materials are plain tinted
        // materials.
        Set(lighting, ("Light", Go<Light>("Light", lighting.transform)), ("LPWater", Mat(Color.blue)), ("WheelTrail", Mat(Color.white)));
        var times = new[]
        {
            ("Day", new Color(1f, 0.96f, 0.84f), new Color(0.2f, 0.5f, 0.9f), new Color(0.6f, 0.6f, 0.7f)),
            ("Evening", new Color(1f, 0.6f, 0.3f), new Color(0.4f, 0.3f, 0.5f), new Color(0.5f, 0.4f, 0.4f)),
            ("Night", new Color(0.4f, 0.5f, 0.9f), new Color(0.05f, 0.1f, 0.3f), new Color(0.2f, 0.2f, 0.35f)),
        };
        // Day, Evening and Night each get their own LightSetting, obtained the same way as the
        // camera settings, with a Misc child object of its own.
        foreach (var (name, sun, sea, ambient) in times)
        {
            var s = Get(lighting, name) ?? System.Activator.CreateInstance(
                typeof(LightingController).GetNestedType("LightSetting", System.Reflection.BindingFlags.NonPublic));
            Set(s, ("MiscObjecs", Go(name + "Misc", lighting.transform)), ("SunColor", sun), ("SeaColor", sea),
                ("Ambient", ambient), ("WheelTrailColor", Color.white));
            Set(lighting, name, s);
        }
        // DebugUI is a root object whose empty UI fields are all filled.
        Fill(Go<DebugUI>("DebugUI"));
    }

    static void Title(Transform canvas, Dictionary<string, SkinData> catalog, VipManager vip)
    {
        var ui = Go<TitleUI>("TitleUI", canvas);
        var scene = Go("TitleScene", ui.transform).transform;
        Btn("StartButton", scene, ui.OnClickStartButton);
        Btn("SkinButton", scene, ui.OnClickSkinButton);
        var name = Go<InputField>("PlayerNameField", scene);
        // The listener ignores the text it receives. It fires only through onEndEdit, which is why
        // the "type" command invokes it by hand.
        name.onEndEdit.AddListener(_ => ui.OnChangedName());
        var noAds = Go("NoAdsButton", scene);
        noAds.AddComponent<Button>();
        var vipUi = Go("VipUIBase", ui.transform);
        var vipStart = Go("VipStartButton", vipUi.transform);
        vipStart.AddComponent<Button>();
        var logo = Go("TitleLogoButton", scene);
        logo.AddComponent<Button>();
        // The logo gets a Rigidbody2D with simulation switched off.
        logo.AddComponent<Rigidbody2D>().simulated = false;
        Go<NotificationIconMover>("hasNewSkinIcon", Find(scene, "SkinButton"));
        // These fields are set before Fill, so Fill skips them and keeps these exact objects.
        Set(ui, ("Player", player), ("PlayerNameField", name), ("TitleScene", scene.gameObject), ("NoAdsButton", noAds),
            ("VipUIBase", vipUi), ("TitleLogoButton", logo), ("NinjaSkinData", catalog["findHiddenButton"]),
            ("hasNewSkinIcon", Find(scene, "hasNewSkinIcon").gameObject),
            ("CrossPromoVideo", Go<CrossPromotionAdPlayer>("CrossPromoVideo", scene)));
        // A parent named in the layout is used through its field when TitleUI has one. Otherwise
        // it is found by name under the TitleUI object, as the buttons made above are, or created
        // as a plain object.
        Fill(ui, "TitleScene: TitleImage TitleImageBase OpenSettingButton OpenStatisticsButton PreviousRewardButton " +
                 "ExtendLifeViewer NinjaAnchor TournamentButton VipButton PremiumRibbon; " +
                 "StartButton: textStartButton; SkinButton: textSkinButton; PreviousRewardButton: textGetLifeSaver; " +
                 "PlayerNameField: textNameFieldPlaceHolder; TournamentButton: TournamentTimer TournamentStatusText; " +
                 "VipUIBase: vipTitle vipTitle2 vipText1 vipText2 vipText3 vipDesc vipTextPrice VipCloseButton " +
                 "TermsOfUseButton PrivacyPolicyButon; VipCloseButton: textVipCloseButton; VipStartButton: textVipStartButton");
        // "Title" matches the owner name Fill derives from TitleUI once the "UI" suffix is
        // dropped. A second NoAdsButton from another owner would make PrefixClashes rename both.
        Named(noAds, "Title");
        // The same product ids are stored on the purchase buttons and on VipManager.
        Set(vip, ("Player", player), ("NoAdsPurchaseButton", Purchase(noAds, "snowballio-noads")),
            ("vipPurchaseButton", Purchase(vipStart, "snowballio-vip")),
            ("unityProductIdForNoAds", "snowballio-noads"), ("unityProductIdForVIP", "snowballio-vip"));
    }

    static PurchaseButton Purchase(GameObject go, string productId)
    {
        // PurchaseButton is added to the existing object, which already holds the Button made in
        // Title.
        var b = go.AddComponent<PurchaseButton>();
        Set(b, "productId", productId);
        return b;
    }

    static void Screens(Transform canvas)
    {
        // The rank gauge and the first-place counter sit on the title.
        Fill(Go<RankGauge>("RankGauge", canvas), "rankIcon: mythicRank");
        // FirstPlaceCounter's empty UI fields become children of its own object.
        Fill(Go<FirstPlaceCounter>("FirstPlaceCounter", canvas));

        // Skins: a carousel of pages built from templates (a page: new-skin icon, premium ribbon).
        var skin = Go<SkinUI>("SkinUI", canvas);
        var wrap = Go("wrap", skin.transform).transform;
        // Both button templates start inactive. The page template holds a new-skin icon and a
        // hidden premium ribbon.
        var page = Go("SkinSelectButtonPrefab", skin.transform, active: false);
        Go("newSkinIcon", page.transform);
        Go<Image>("PremiumRibbon", page.transform).gameObject.SetActive(false);
        var colour = Go("ColorSelectButtonPrefab", skin.transform, active: false);
        // "Skin" is the owner name Fill derives from SkinUI. If another screen also makes a
        // CancelButton, PrefixClashes renames both.
        Named(Btn("CancelButton", wrap, skin.OnClickCancelButton).gameObject, "Skin");
        // Each component passed here is filled first, so its own UI fields exist before SkinUI
        // stores it.
        Set(skin, ("wrap", wrap), ("SkinSelectButtonPrefab", page.transform),
            ("ColorSelectButtonPrefab", Fill(colour.AddComponent<EffectButton>())),
            ("SelectSkinButton", Btn("SelectSkinButton", wrap, skin.OnClickSelectSekinButton)),
            ("scrollSnap", Fill(Go<ScrollSnap>("scrollSnap", wrap))),
            ("achievementGauge", Fill(Go<AchievementGauge>("achievementGauge", wrap), "gaugeBase: gauge")));
        Fill(skin, "wrap: SkinSelectorBase ColorSelectorBase OpenVipButton; scrollSnap: SkinSelectorBase; " +
                   "SelectSkinButton: textSelectButton; OpenVipButton: textOpenVipButton");

        // Popups: each blind is a sibling of its popup.
        var useSkin = Go<UseSkinPopup>("UseSkinPopup", canvas);
        // The blind holds a CanvasGroup, which is the type the popup's field receives.
        Set(useSkin, "BlindForUseSkinPopup", Go<CanvasGroup>("BlindForUseSkinPopup", canvas));
        Fill(useSkin, "useButton: textUseButton; closeButton: textCloseButton");
        var rankUp = Go<RankUpPopup>("RankUpPopup", canvas);
        Set(rankUp, "BlindForRankUpView", Go<CanvasGroup>("BlindForRankUpView", canvas));
        // The close button exists before Fill, so the layout's "CloseRankUpButton" parent is found
        // instead of being made again.
        Btn("CloseRankUpButton", rankUp.transform, rankUp.OnClickCloseRankUp);
        Fill(rankUp, "RankIconOfRankUp: mythicRank; CloseRankUpButton: textCloseButton");
        Fill(Go<ActivePopup>("ActivePopup", canvas));

        // In game: name tags and direction guides are prefabs.
        var inGame = Go<InGameUI>("InGameUI", canvas);
        // NameAnchor and DirectionGuide are built under assets. For the name tag, "rankIcon:
        // mythicRank" puts mythicRank under the rankIcon field's object.
        var tag = Fill(Go<NameAnchor>("NameAnchor", assets), "rankIcon: mythicRank");
        var guide = Fill(Go<DirectionGuide>("DirectionGuide", assets));
        Set(inGame, ("nameAnchorPrefab", tag), ("directionGuidePrefab", guide),
            ("praisePopup", Fill(Go<IngamePraisePopup>("praisePopup", inGame.transform))));
        // Fill runs after the explicit Set calls, so nameAnchorPrefab, directionGuidePrefab and
        // praisePopup are left as they are.
        Fill(inGame);
        var countDown = Go<CountDownUI>("CountDownUI", canvas);
        // The tutorial viewer is a child of the countdown and is filled on its own, before the
        // countdown's fill.
        var tutorial = Go<TutorialMovement>("TutorialViewer", countDown.transform);
        Set(countDown, "TutorialViewer", tutorial.gameObject);
        Fill(tutorial);
        Fill(countDown, "ReadyText: textReady; GoText: textGo");
        var success = Go<SuccessUI>("SuccessUI", canvas);
        var header = Go<CanvasGroup>("Header", success.transform);
        // One CanvasGroup object supplies both header fields: the component and its transform.
        Set(success, ("HeaderCanvasGroup", header), ("HeaderTransform", header.transform));
        Fill(success);

        // Statistics: rows from a prefab.
        var stats = Go<StatisticsUI>("StatisticsUI", canvas);
        // The row prefab lives under assets and is filled before StatisticsUI stores it.
        Set(stats, "elementPrefab", Fill(Go<StatisticsElement>("StatisticsElement", assets)));
        Fill(stats, "Base: BackButton elementBase textQuality textQualityHigh textQualityLow");

        // Matching, result, roulette, tournament, settings.
        var matching = Go<MatchingUI>("MatchingUI", canvas);
        Set(matching, "CardPrefab", Fill(Go<MatchingPlayerData>("CardPrefab", matching.transform)));
        // The card is deactivated only after Fill, so it keeps its children while staying hidden
        // from "click" and "screen".
        Find(matching.transform, "CardPrefab").gameObject.SetActive(false);
        Fill(matching, "MatchingRoot: CardParent textMatching");

        var result = Go<ResultUI>("ResultUI", canvas);
        // The result row follows the same pattern: filled first, then hidden, then stored as the
        // prefab.
        var row = Fill(Go<Order>("OrderPrefab", result.transform));
        row.gameObject.SetActive(false);
        Set(result, "OrderPrefab", row);
        Fill(result, "ResultRoot: OrderParent ExpText DoubleExpButton RouletteButton NextButton; " +
                     "DoubleExpButton: textDoubleExpButton; RouletteButton: textRouletteButton; NextButton: textNextButton");

        var roulette = Go<RouletteUI>("RouletteUI", canvas);
        var part = Fill(Go<RoulettePart>("PartPrefab", roulette.transform));
        part.gameObject.SetActive(false);
        // The four weights add up to 1.0 (0.4 + 0.3 + 0.2 + 0.1). The text keys are "roulette.exp"
        // plus the amount, for example "roulette.exp100".
        var rewards = new[] { (100, 0.4f, Color.cyan), (200, 0.3f, Color.green), (500, 0.2f, Color.yellow), (1000, 0.1f, Color.red) }
            .Select(r => new RouletteUI.RewardData
            {
                exp = r.Item1, probability = r.Item2, baseColor = r.Item3, textColor = Color.black,
                icon = new Sprite(), text = "roulette.exp" + r.Item1, subText = "roulette.exp",
            });
        // Rewards is a LINQ sequence, and Set converts it to the field's array or list.
        Set(roulette, ("PartPrefab", part), ("Rewards", rewards));
        Fill(roulette, "RouletteRoot: Wheel SpinButton CancelButton; SpinButton: textSpinButton; CancelButton: textCancelButton");

        Fill(Go<TournamentUI>("TournamentUI", canvas),
            "TournamentRoot: RoundText StatusText PlayButton RewardButton RestartButton TournamentBackButton; " +
            "PlayButton: textPlayButton; RewardButton: textRewardButton; RestartButton: textRestartButton; " +
            "TournamentBackButton: textTournamentBackButton");

        var setting = Go<SettingUI>("SettingUI", canvas);
        var root = Go("SettingRoot", setting.transform).transform;
        var tabs = Go<ButtonTabController>("LanguageTabs", root);
        // Each language gets a toggle whose on and off labels both show the language's own name.
        Set(tabs, "buttons", new[] { ("English", "English"), ("Chinese", "中文") }
            .Select(l => Toggle("Language" + l.Item1, tabs.transform, l.Item2, l.Item2)));
        Set(setting, ("SettingRoot", root.gameObject), ("LanguageTabs", tabs),
            ("VibrationToggle", Toggle("VibrationToggle", root, "ON", "OFF")),
            ("BatterySaverToggle", Toggle("BatterySaverToggle", root, "ON", "OFF")));
        Fill(setting, "SettingRoot: SettingBackButton textVibration textBatterySaver textLanguage; " +
                      "SettingBackButton: textSettingBackButton");
    }

    // A toggle whose on and off contents each hold a label.
    static EffectButtonToggle Toggle(string name, Transform parent, string on, string off)
    {
        // The labels are named after the toggle plus "On" or "Off". Fill then makes any remaining
        // UI fields, and the toggle itself is returned.
        var t = Go<EffectButtonToggle>(name, parent);
        Set(t, ("ContentsOfOn", Label(name + "On", t.transform, on).gameObject),
            ("ContentsOfOff", Label(name + "Off", t.transform, off).gameObject),
            ("OnColorCap", Color.green), ("OnColorBase", new Color(0f, 0.6f, 0f)),
            ("OffColorCap", Color.gray), ("OffColorBase", new Color(0.3f, 0.3f, 0.3f)));
        return Fill(t);
    }
}
