// Stand-in for the engine's gameplay scene and the prefabs that it and the data name: the hero,
// the camera rig, the managers, the run's UI with its payout, the enemies, the heart and the blank
// effects, with the animator data of each animated object.
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>The combat effects that the scripts spawn by name.</summary>
    static readonly string[] CombatEffects = { "dashdust", "attackhit", "attackmiss", "enemyhurt", "bheemhurt", "healthregen" };

    /// <summary>
    /// Registers every prefab that scripts or scene builders later fetch by name through
    /// Resources.Load, so it has to run before any scene is built. Boot calls it first, and
    /// BuildGameplay depends on it for "HeartContainer" and for each combat effect prefab.
    /// </summary>
    static void RegisterPrefabs()
    {
        // The three enemy sizes share one hierarchy and one animator and differ only in uniform
        // scale: 1, 1.2 and 1.5 times.
        Resources.RegisterAsset(Enemy("SmallEnemy", 1f));
        Resources.RegisterAsset(Enemy("MediumEnemy", 1.2f));
        Resources.RegisterAsset(Enemy("LargeEnemy", 1.5f));
        // The heart prefab is a container whose child carries the Heart script and an Animator
        // without a controller; RunPanel hands the container to the gameplay panel under the name
        // "HeartContainer".
        Resources.RegisterAsset(EngineLoop.BuildAsset(() =>
        {
            var container = Kit.Obj("HeartContainer");
            var heart = Kit.Obj("Heart", container);
            Kit.Anim(heart);
            heart.AddComponent<Heart>();
            return container;
        }));
        // The six combat names each take the "Effect" suffix, so dashdust becomes dashdustEffect.
        // With the ten fixed names that makes sixteen effect prefabs, each a root with a
        // "Particles" child whose ParticleSystem duration is 0.5.
        foreach (var name in CombatEffects.Select(e => e + "Effect").Concat(new[] { "PowerOrb", "PowerOrbEnd", "PowerFullEffect",
            "PowerConsumeEffect", "CoinOrb", "CoinOrbEnd", "HealthOrb", "HealthOrbEnd", "ButtonHitEffect", "ScoreHitEffect" }))
        {
            // The lambda captures the foreach variable, which C# makes fresh on each pass, so
            // every builder names its object after its own entry.
            Resources.RegisterAsset(EngineLoop.BuildAsset(() =>
            {
                var effect = Kit.Obj(name);
                Kit.Obj("Particles", effect).AddComponent<ParticleSystem>().duration = 0.5f;
                return effect;
            }));
        }
        Resources.RegisterAsset(EngineLoop.BuildAsset(() => Kit.Obj("TutorialHintEffect")));
    }

    /// <summary>
    /// Builds one enemy prefab. The scaled root holds a kinematic Rigidbody and EnemyBehaviour. A
    /// "Model" child holds the Animator and EnemyCharacterScript above a skinned "Mesh". A
    /// "HealthCanvas" child holds a "HealthBar" slider that fills through its "Fill" image.
    /// </summary>
    static GameObject Enemy(string name, float scale)
    {
        return EngineLoop.BuildAsset(() =>
        {
            var root = Kit.Obj(name);
            root.transform.localScale = Vector3.one * scale;
            // Kinematic, so physics forces and gravity leave the enemy where its scripts put it.
            root.AddComponent<Rigidbody>().isKinematic = true;
            var model = Kit.Obj("Model", root);
            Kit.Anim(model, EnemyAnimator());
            model.AddComponent<EnemyCharacterScript>();
            Kit.Obj("Mesh", model).AddComponent<SkinnedMeshRenderer>().materials = new[] { Resources.Load<Material>("enemy") };
            var canvas = Kit.Obj("HealthCanvas", root);
            canvas.AddComponent<Canvas>();
            var bar = Kit.Obj("HealthBar", canvas);
            var slider = bar.AddComponent<Slider>();
            Kit.Img(bar, "Background");
            // The slider shows its value by resizing this rect; the Fill image is what grows and
            // shrinks with health.
            slider.fillRect = Kit.Img(bar, "Fill").rectTransform;
            root.AddComponent<EnemyBehaviour>();
            return root;
        });
    }

    /// <summary>
    /// Builds the hero's state machine, which starts in "idle" and has a bool "IsAttacking". The
    /// states named "Attack" and "Death" carry the two state behaviours attached above. The second
    /// State argument is the state's length, and Event times fall within that length.
    /// </summary>
    static RuntimeAnimatorController HeroAnimator()
    {
        var c = new RuntimeAnimatorController("idle").Parameter("IsAttacking", AnimatorControllerParameterType.Bool)
            .Behaviour<AttackStateBehaviour>("Attack").Behaviour<DeathStateBehaviour>("Death");
        c.State("idle", 1, loop: true);
        c.State("intro", 1.5f);
        // The event time equals the state's length, so OnAttackCompleted fires as the attack clip
        // ends, when the end transition back to idle is due.
        c.State("attack", 0.35f, "Attack").Event(0.35f, "OnAttackCompleted");
        c.State("hit", 0.4f);
        c.State("miss", 0.3f);
        c.State("death", 1, "Death");
        c.State("jump", 1, loop: true);
        // "Land" fires on entering the state and "LandRecover" at its end, bracketing the
        // recovery.
        c.State("land", 1).Event(0, "Land").Event(1, "LandRecover");
        // The "Any" transitions reach death, jump or hit from whatever state the hero is in. Death
        // is entered while the Death flag is true, not on a trigger.
        c.Transition("Any", "death").When("Death", true);
        c.Transition("Any", "jump").OnTrigger("JumpOut");
        c.Transition("Any", "hit").OnTrigger("Hit");
        // Intro, attack and miss start only from idle, and the intro goes back by itself through
        // the transition named "introDone".
        c.Transition("idle", "intro").OnTrigger("DoIntro");
        c.Transition("intro", "idle").AtEnd().Named("introDone");
        c.Transition("idle", "attack").OnTrigger("Attack");
        c.Transition("idle", "miss").OnTrigger("Miss");
        // Jump loops until the Land trigger arrives; death has no outgoing transition in this
        // graph.
        c.Transition("jump", "land").OnTrigger("Land");
        // Each one-shot state returns to idle when it finishes: attack after 0.35, hit after 0.4,
        // miss after 0.3 and land after 1.
        foreach (var state in new[] { "attack", "hit", "miss", "land" }) c.Transition(state, "idle").AtEnd();
        return c;
    }

    /// <summary>
    /// Enemies loop "run", strike from it on "Attack" and fall back to run when the attack or hurt
    /// clip ends. "Dead" and "Hurt" can interrupt any state, and "dead" has no way out.
    /// </summary>
    static RuntimeAnimatorController EnemyAnimator()
    {
        var c = new RuntimeAnimatorController("run");
        c.State("run", 1, loop: true);
        // AttackPlayer fires at 0.3 of the 0.6-long attack, halfway through the swing.
        c.State("attack", 0.6f).Event(0.3f, "AttackPlayer");
        c.State("hurt", 0.3f);
        c.State("dead", 1);
        c.Transition("Any", "dead").OnTrigger("Dead");
        c.Transition("Any", "hurt").OnTrigger("Hurt").Named("isHurt");
        c.Transition("run", "attack").OnTrigger("Attack");
        c.Transition("attack", "run").AtEnd();
        c.Transition("hurt", "run").AtEnd();
        return c;
    }

    /// <summary>
    /// The sky dragon rests hidden until "Power" plays the 2-long power state. Its PowerOff event
    /// fires at that state's end, as the state returns to hidden.
    /// </summary>
    static RuntimeAnimatorController SkyDragonAnimator()
    {
        var c = new RuntimeAnimatorController("hidden");
        c.State("hidden", 1, loop: true);
        c.State("power", 2).Event(2, "PowerOff");
        c.Transition("hidden", "power").OnTrigger("Power");
        c.Transition("power", "hidden").AtEnd();
        return c;
    }

    /// <summary>
    /// Builds the gameplay scene in order: camera rig, hero, sky dragon, managers, world, then the
    /// canvas with the run HUD, payout, tutorial, revive and continue panels. The sky dragon is
    /// built before the managers, and the options panel before the HUD, because later steps are
    /// handed references to them.
    /// </summary>
    static void BuildGameplay()
    {
        var rig = Kit.Obj("CameraRig");
        var cameraController = rig.AddComponent<CameraController>();
        var mainCamera = Kit.Camera("Main Camera", Kit.Obj("CameraHolder", rig));
        // Both extra cameras are untagged, so the camera under CameraHolder stays the only one
        // tagged MainCamera.
        Kit.Camera("WorldUICamera", mainCamera.gameObject, "Untagged");
        Kit.Camera("UICamera", rig, "Untagged");
        // Kit.Set writes these members by reflection at any visibility. It throws
        // MissingMemberException if CameraController has no field or property of that name, so a
        // rename fails while the scene is built. Both curves ease from 0 to 1 over 0 to 1.
        cameraController.Set("fovCurve", AnimationCurve.EaseInOut(0, 0, 1, 1)).Set("moveCurve", AnimationCurve.EaseInOut(0, 0, 1, 1))
            .Set("smoothSpeed", 5f).Set("zoomInOffset", new Vector3(0, 1, -5));

        var hero = Kit.Obj("Hero");
        // HostGame.Show finds the hero through this tag to print its x position and the enemies'
        // positions.
        hero.tag = "Player";
        var character = Kit.Obj("Character", hero);
        Kit.Anim(character, HeroAnimator());
        character.AddComponent<CharacterBehaviour>();
        var ranges = Kit.Obj("Ranges", hero);
        Kit.Obj("LeftRangeIndicator", Kit.Obj("LeftRange", ranges)).AddComponent<CanvasGroup>();
        Kit.Obj("RightRangeIndicator", Kit.Obj("RightRange", ranges)).AddComponent<CanvasGroup>();
        hero.AddComponent<PlayerController>().Set("leftRangeFists", Kit.Obj("LeftFists", hero))
            .Set("rightRangeFists", Kit.Obj("RightFists", hero)).Set("shieldParticle", Kit.Obj("Shield", hero, false));
        hero.AddComponent<PlayerBehaviour>();

        var skyDragon = Kit.Obj("SkyDragon");
        Kit.Anim(skyDragon, SkyDragonAnimator());
        skyDragon.AddComponent<SkyDragonBehaviour>();

        var managers = Kit.Obj("Managers");
        managers.AddComponent<GameManager>();
        managers.AddComponent<LevelManager>();
        managers.AddComponent<EnemyManager>().Set("burntMaterials", new[] { Resources.Load<Material>("burnt") });
        managers.AddComponent<EnemySpawnManager>();
        managers.AddComponent<PoolManager>();
        // Takes the component built on the sky dragon above, so that object has to exist before
        // this line.
        managers.AddComponent<SkyDragonPowerManager>().Set("skyDragon", skyDragon.GetComponent<SkyDragonBehaviour>());
        managers.AddComponent<CostumeSwapper>();
        managers.AddComponent<TimeManager>();
        managers.AddComponent<CameraShakeManager>().Set("shakeTarget", mainCamera.transform);
        managers.AddComponent<TutorialManager>();
        managers.AddComponent<ScreenSpaceManager>();
        // One entry per combat name, keyed without the suffix and pointing at the prefab
        // registered under the name plus "Effect": "attackhit" maps to the "attackhitEffect"
        // prefab. Resources.Load finds it only because RegisterPrefabs has already run.
        managers.AddComponent<CombatParticleSpawnManager>().Set("particles", CombatEffects.Select(e => new CombatParticleSpawnManager.NamedParticle
        {
            group = ParticleGroup.Combat, name = e, prefab = Resources.Load<GameObject>(e + "Effect"),
        }).ToList());

        var world = Kit.Obj("World");
        world.AddComponent<WorldAppearanceHandler>().Set("normalWorld", Kit.Obj("NormalWorld", world)).Set("tournamentWorld", Kit.Obj("TournamentWorld", world));

        var canvas = Kit.Obj("GameplayCanvas");
        canvas.AddComponent<Canvas>();
        var screen = canvas.AddComponent<GameplayScreen>();
        // The in-run options panel has retry and exit instead of credits; RunPanel wires its
        // options button to this panel's Show.
        var options = Options(canvas, true);
        screen.gameplayPanel = RunPanel(canvas, options);
        screen.Set("payoutPanel", Payout(canvas));

        var tutorial = Kit.Obj("Tutorial", canvas);
        var tutorialScreen = tutorial.AddComponent<TutorialScreen>();
        // One label per step text under the "run" key of TutorialSteps.json.
        tutorialScreen.tutorialHolders = Holders(tutorial, "run");
        tutorialScreen.nextTutorialButton = Kit.Btn(tutorial, "NextTutorialButton", "NEXT", tutorialScreen.NextTutorial).gameObject;

        var revive = Kit.Obj("RevivePanel", canvas);
        Kit.Anim(revive);
        var revivePanel = revive.AddComponent<RevivePanel>();
        var reviveCanvas = Kit.Obj("ReviveCanvas", revive, false);
        reviveCanvas.AddComponent<Canvas>();
        revivePanel.reviveButton = Kit.Btn(reviveCanvas, "ReviveButton", "REVIVE");
        // The includeInactive flag is needed because ReviveCanvas is built inactive, and a plain
        // child lookup skips components on inactive objects.
        revivePanel.reviveText = revivePanel.reviveButton.GetComponentInChildren<Text>(true);
        revivePanel.reviveImage = Kit.Img(reviveCanvas, "ReviveTimer");
        Kit.Btn(reviveCanvas, "NoThanksButton", "NO THANKS", screen.OnDeclineReviveClick);

        var resume = Kit.Obj("ContinuePanel", canvas);
        var resumeCanvas = Kit.Obj("ContinueCanvas", resume, false);
        resumeCanvas.AddComponent<Canvas>();
        var countdown = Kit.Label(resumeCanvas, "CountdownText");
        Kit.Anim(countdown.gameObject);
        // The countdown label carries its own Animator and is handed to ContinuePanel through
        // Kit.Set.
        resume.AddComponent<ContinuePanel>().Set("countdownText", countdown);
    }

    /// <summary>
    /// Builds the run HUD and fills every GameplayPanel field by name. If GameplayPanel lacks a
    /// name, Kit.Set throws while the scene builds. The options panel is passed in only so the
    /// options button can open it.
    /// </summary>
    static GameplayPanel RunPanel(GameObject canvas, OptionsPanel options)
    {
        var go = Kit.Obj("GameplayPanel", canvas);
        Kit.Anim(go);
        go.AddComponent<GraphicRaycaster>();
        var panel = go.AddComponent<GameplayPanel>();
        var combo = Kit.Obj("Combo", go);
        var multiplier = Kit.Obj("ScoreMultiplier", go);
        Kit.Label(multiplier, "ScoreMultiplierText");
        var boosters = Kit.Obj("Boosters", go);
        for (int i = 0; i < 5; i++) Kit.Img(boosters, "BoosterSlot" + i, false);
        var score = Kit.Label(go, "ScoreText");
        var coins = Kit.Label(go, "CoinText");
        var skyDragonGo = Kit.Obj("SkyDragonPanel", go);
        var skyDragonButton = Kit.Btn(skyDragonGo, "SkyDragonButton", "SKY DRAGON");
        // Starts non-interactable, so HostGame.CanTap refuses it until a script enables it.
        skyDragonButton.interactable = false;
        // Set returns its target typed as the component, so this is the SkyDragonPanel itself,
        // ready to hand to the HUD below.
        var skyDragonPanel = skyDragonGo.AddComponent<SkyDragonPanel>().Set("skyDragonFill", Kit.Img(skyDragonGo, "SkyDragonFill"))
            .Set("skyDragonButton", skyDragonButton).Set("dragonPowerConfig", Kit.Load<DragonPowerConfig>(Config + "DragonPowerConfig"));
        // The punch buttons call the panel's handlers with a new, empty PointerEventData, because
        // a button's onClick passes no event data. The heart field gets the registered
        // HeartContainer prefab. Each animator field gets an Animator without a controller, as
        // Kit.Anim adds it.
        panel.Set("heartHolder", Kit.Obj("Hearts", go)).Set("heart", Resources.Load<GameObject>("HeartContainer"))
            .Set("scoreText", score).Set("coinText", coins).Set("comboText", Kit.Label(combo, "ComboText"))
            .Set("leftPunchButton", Kit.Btn(go, "LeftPunchButton", "LEFT", () => panel.LeftButtonClick(new PointerEventData())))
            .Set("rightPunchButton", Kit.Btn(go, "RightPunchButton", "RIGHT", () => panel.RightButtonClick(new PointerEventData())))
            .Set("comboContainer", combo).Set("scoreMultiplierContainer", multiplier).Set("boosterContainer", boosters)
            .Set("coinIcon", Kit.Obj("CoinIcon", go)).Set("heroFaceIcon", Kit.Obj("HeroFace", go))
            .Set("comboAnimator", Kit.Anim(combo)).Set("scoreMultiplierAnimator", Kit.Anim(multiplier))
            .Set("scoreAnimator", Kit.Anim(score.gameObject)).Set("coinAnimator", Kit.Anim(coins.gameObject))
            .Set("skyDragonPanel", skyDragonPanel)
            .Set("attackButtonHitParticleConfig", Kit.Load<ButtonHitParticleConfig>(Config + "AttackButtonHitParticleConfig"))
            .Set("attackButtonTutorialParticleConfig", Kit.Load<ButtonHitParticleConfig>(Config + "AttackButtonTutorialParticleConfig"))
            .Set("coinOrbParticleConfig", Kit.Load<OrbParticleConfig>(Config + "CoinOrbParticleConfig"))
            .Set("healthRegenOrbParticleConfig", Kit.Load<OrbParticleConfig>(Config + "HealthRegenOrbParticleConfig"));
        Kit.Btn(go, "OptionsButton", "OPTIONS", options.Show);
        return panel;
    }

    /// <summary>
    /// Builds the end-of-run panel, inactive, with its button set, coin and score labels, and the
    /// object lists for tournament and normal play.
    /// </summary>
    static UI.Panel.PayoutPanel Payout(GameObject canvas)
    {
        var go = Kit.Obj("PayoutPanel", canvas, false);
        Kit.Anim(go);
        go.AddComponent<GraphicRaycaster>();
        var payout = go.AddComponent<UI.Panel.PayoutPanel>();
        // Play again and compete again both call OnRetryClick; the double-coins button is also
        // handed over as a GameObject below.
        var buttons = new UI.Panel.PayoutPanel.PayoutPanelButtons
        {
            shopButton = Kit.Btn(go, "PayoutShopButton", "SHOP", payout.OnShopClick),
            mainMenuButton = Kit.Btn(go, "PayoutMainMenuButton", "MAIN MENU", payout.OnMainMenuClick),
            playButton = Kit.Btn(go, "PayoutPlayButton", "PLAY AGAIN", payout.OnRetryClick),
            competeButton = Kit.Btn(go, "PayoutCompeteButton", "COMPETE AGAIN", payout.OnRetryClick),
            doubleCoins = Kit.Btn(go, "DoubleCoinsButton", "DOUBLE COINS", payout.OnDoubleCoinClick),
        };
        var leaderboard = Kit.Btn(go, "LeaderboardButton", "LEADERBOARD", payout.GoToTournamentScene);
        var tournamentMain = Kit.Btn(go, "TournamentMainButton", "HOME", payout.OnMainMenuClick);
        var earned = Kit.Obj("CoinsEarned", go);
        var total = Kit.Obj("TotalCoins", go);
        var counters = Kit.Obj("ScoreCounters", go);
        // One animated score counter with two digit labels sits inside the ScoreCounters
        // container.
        var counter = Kit.Obj("ScoreCounter", counters);
        Kit.Anim(counter);
        Kit.Label(counter, "CounterDigit0");
        Kit.Label(counter, "CounterDigit1");
        // normalUI gets an empty array. The tournament list of buttons to disable holds shop, main
        // menu and compete, and leaves out play again and double coins.
        payout.Set("scoreText", Kit.Label(go, "PayoutScore")).Set("highscoreLabel", Kit.Label(go, "BestLabel", "BEST"))
            .Set("bestText", Kit.Label(go, "PayoutBest")).Set("comboText", Kit.Label(go, "PayoutMaxCombo"))
            .Set("coinText", Kit.Label(earned, "PayoutCoins")).Set("doubleCoinButton", buttons.doubleCoins.gameObject)
            .Set("earnedCoinIcon", Kit.Img(earned, "EarnedCoinIcon")).Set("totalCoinIcon", Kit.Img(total, "TotalCoinIcon"))
            .Set("totalCoinText", Kit.Label(total, "PayoutTotalCoins"))
            .Set("tournamentMainButton", tournamentMain).Set("tournamentUI", new[] { leaderboard.gameObject, tournamentMain.gameObject })
            .Set("normalUI", new GameObject[0])
            .Set("tournamentButtonsToDisable", new[] { buttons.shopButton, buttons.mainMenuButton, buttons.competeButton })
            .Set("arrowForLeaderboard", Kit.Obj("LeaderboardArrow", go, false)).Set("scoreCounterContainer", counters)
            .Set("scoreCounter", counter).Set("bheemAnimator", Kit.Anim(Kit.Obj("PayoutHero", go))).Set("payoutButtons", buttons)
            .Set("coinOrbParticleConfig", Kit.Load<OrbParticleConfig>(Config + "CoinOrbParticleConfig"))
            .Set("scoreButtonHitParticleConfig", Kit.Load<ButtonHitParticleConfig>(Config + "ScoreButtonHitParticleConfig"));
        return payout;
    }
}
