/*
 * Registers the MainScene and BestMatchScene builders with Engine, and when either is loaded,
 * creates its whole object tree in code: camera, the persistent managers, popups, home, HUD, gift
 * box, trash can, upcoming slots and prefab templates. Each script's serialized references are
 * wired by assigning its fields directly. Components created by the builders go through Add, which
 * records them in made. FillBlanks then ends the build by giving each still-empty engine reference
 * a blank object of the matching type. The two scenes differ only in that BestMatchScene also gets
 * a BestmatchPlayer.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using TMPro;
using UnityEngine;
using Object = UnityEngine.Object;

// Builds MainScene and BestMatchScene in code, as the scene files would: the game's own classes,
// their serialized references set by hand, blank placeholders for the art.
public static class Scenes
{
    /// <summary>
    /// Every component added by the current build, in creation order; FillBlanks walks this list,
    /// so a component added without Add never gets its empty references filled.
    /// </summary>
    static List<Component> made;
    // Reference fields that the scripts fill at run time: a scene leaves them empty.
    static readonly HashSet<string> runtimeFields = new HashSet<string> { "droppedRingObject", "paintedRingObject",
        "gridCellToDrop", "highlightedCell", "highlighter", "gM", "ringWithin", "giftBoxController", "popupSettings" };

    /// <summary>
    /// Both scenes share one builder, and the flag passed selects the BestmatchPlayer extra; the
    /// lambdas run at load time, not here.
    /// </summary>
    public static void Register()
    {
        Engine.RegisterScene("MainScene", () => Build(false));
        Engine.RegisterScene("BestMatchScene", () => Build(true));
    }

    /// <summary>
    /// The parent is set before localPosition, so x, y and z are relative to the parent when one is
    /// given, and world coordinates otherwise. Deactivation comes last, after the tag is set.
    /// </summary>
    static GameObject Go(string name, Transform parent = null, float x = 0, float y = 0, float z = 0, bool active = true, string tag = null)
    {
        GameObject g = new GameObject(name);
        if (parent != null) g.transform.parent = parent;
        g.transform.localPosition = new Vector3(x, y, z);
        if (tag != null) g.tag = tag;
        if (!active) g.SetActive(false);
        return g;
    }

    /// <summary>
    /// Records the new component in made so FillBlanks will later fill its empty engine references.
    /// </summary>
    static T Add<T>(GameObject g) where T : Component
    {
        T c = g.AddComponent<T>();
        made.Add(c);
        return c;
    }

    /// <summary>
    /// Sizes are in world units and are read by GameManager's HUD layout, for example a 5.625 by
    /// 0.4 top band.
    /// </summary>
    static SpriteRenderer Sprite(GameObject g, float w, float h)
    {
        SpriteRenderer s = Add<SpriteRenderer>(g);
        s.spriteSize = new Vector2(w, h);
        return s;
    }

    static CircleCollider2D Circle(GameObject g, float r)
    {
        CircleCollider2D c = Add<CircleCollider2D>(g);
        c.radius = r;
        return c;
    }

    /// <summary>
    /// Creates a child object at the given local position and puts a TextMeshPro on it, so the
    /// text's transform is separate from the parent's.
    /// </summary>
    static TextMeshPro Text(string name, Transform parent, float x = 0, float y = 0) => Add<TextMeshPro>(Go(name, parent, x, y));

    /// <summary>
    /// Fills fields on scripts that are already being added; the Add calls run in the order
    /// written, so objects referenced by later assignments, such as the transparent layer or
    /// popups, exist before they are shared.
    /// </summary>
    static void Build(bool bestMatch)
    {
        // A fresh list per load, so FillBlanks only visits the components of the scene being
        // built.
        made = new List<Component>();
        // Placed at z -10 with orthographic size 5, which gives a view 10 world units tall;
        // Session converts world positions through this camera.
        Add<Camera>(Go("Main Camera", null, 0, 0, -10, true, "MainCamera")).orthographicSize = 5;

        // Kept across scene loads; each holds only its own children.
        Add<GameController>(Go("GameController"));
        // The sound sources are children of the SoundManager object, so they stay with it when it
        // is kept across loads.
        SoundManager sm = Add<SoundManager>(Go("SoundManager"));
        Func<string, AudioSource> source = n => Add<AudioSource>(Go(n, sm.transform));
        sm.efxSource = source("efxSource");
        sm.efxSource2 = source("efxSource2");
        sm.musicSource = source("musicSource");
        sm.musicSource.clip = new AudioClip { name = "music" };
        sm.matchSoundSource = source("matchSoundSource");
        sm.bonusSoundSource = source("bonusSoundSource");
        Add<GameServicesManager>(Go("GameServicesManager"));
        Add<IAPManager>(Go("IAPManager"));
        Add<AdManager>(Go("AdManager"));

        Add<EasyTouch>(Go("EasyTouch"));
        GameManager gm = Add<GameManager>(Go("GameManager"));
        MenuController mc = Add<MenuController>(Go("MenuController"));

        // Popups, the transparent layer and home: one object each, shared by every script that names it.
        GameObject layer = gm.transparentLayer = mc.transparentLayer = Go("TransparentLayer", null, 0, 0, -4, false);
        // Every popup starts inactive at z -5, one unit in front of the transparent layer at -4.
        Func<string, GameObject> popup = n => Go(n, null, 0, 0, -5, false);
        mc.popupPause = popup("Popup_Pause");
        mc.popupUnlockGift = popup("Popup_UnlockGift");
        // UnlockPrice and UnlockFree sit at the same spot under the unlock popup;
        // GiftBoxController gets these same objects further down.
        mc.unlockPrice = Go("UnlockPrice", mc.popupUnlockGift.transform, 0, -1);
        mc.unlockFree = Go("UnlockFree", mc.popupUnlockGift.transform, 0, -1);
        mc.popupDoubleCoins = gm.popupDoubleCoins = popup("Popup_DoubleCoins");
        GameObject over = mc.popupGameOver = gm.popupGameOver = popup("Popup_GameOver");
        // DisplayScore and MessageManager sit on the game-over popup object itself, which is where
        // Session's show command looks them up with GetComponent.
        DisplayScore ds = Add<DisplayScore>(over);
        ds.highScoreBadge = Go("HighScoreBadge", over.transform, 0, 0, 0, false);
        ds.watchBestMatchButton = Go("WatchBestMatchButton", over.transform, 0, 0, 0, false);
        ds.coinIcon = Sprite(Go("CoinIcon", over.transform, -0.5f, 0), 0.5f, 0.5f);
        Add<MessageManager>(over);
        gm.doubleCoinText = Go("DoubleCoinText", over.transform);
        gm.doubleCoinAgainText = Go("DoubleCoinAgainText", over.transform, 0, 0, 0, false);
        mc.popupNotEnoughCoins = popup("Popup_NotEnoughCoins");
        Add<StorePopupDisplayController>(mc.popupNotEnoughCoins);
        mc.popupSettings_Android = popup("Popup_Settings");
        mc.popupFailure = popup("Popup_Failure");
        mc.popupSuccess = popup("Popup_Success");
        mc.popupWait = popup("Popup_Wait");
        mc.popupStore = popup("Popup_Store");
        Add<StorePopupDisplayController>(mc.popupStore);
        mc.popupHammerGiftTutorial = popup("Popup_HammerGiftTutorial");
        mc.popupBrushGiftTutorial = popup("Popup_BrushGiftTutorial");
        mc.popupTrashTutorial = popup("Popup_TrashTutorial");
        mc.popupArcadeTutorial = popup("Popup_ArcadeTutorial");

        GameObject home = mc.home = gm.home = Go("Home", null, 0, 0, -2);
        string[] buttons = { "PlayClassic", "PlayArcade", "Settings", "Store" };
        // Four round colliders of radius 0.4 in a row at y -0.5, with x = -1.8 + 1.2·i, giving
        // -1.8, -0.6, 0.6 and 1.8.
        for (int i = 0; i < buttons.Length; i++) Circle(Go(buttons[i], home.transform, -1.8f + 1.2f * i, -0.5f), 0.4f);
        gm.homeDisplay = Add<UIDisplayController>(home);
        gm.homeDisplay.coinCountText = Text("HomeCoinCount", home.transform, 1.8f, 4.2f);

        // One tutorial controller shared by MenuController and GameManager; its hand starts hidden
        // and gets its own popup plus the common transparent layer.
        TutorialHandController tut = mc.tutorial = gm.tutorial = Add<TutorialHandController>(Go("Tutorial", null, 0, 0, -3));
        tut.tutorHand = Go("TutorHand", tut.transform, 0, 0, 0, false);
        Sprite(tut.tutorHand, 0.6f, 0.6f);
        tut.popupTutorials = popup("Popup_Tutorials");
        tut.transparentLayer = layer;

        // HUD, laid out by GameManager from the sprite sizes.
        gm.topBand = Go("TopBand");
        gm.topBandImage = Sprite(gm.topBand, 5.625f, 0.4f);
        gm.topBandWithAds = Go("TopBandWithAds");
        gm.topBandWithAdsImage = Sprite(gm.topBandWithAds, 5.625f, 0.9f);
        gm.bottomLeftCorner = Go("BottomLeftCorner");
        gm.bottomLeftCornerImage = Sprite(gm.bottomLeftCorner, 1f, 1f);
        gm.bottomRightCorner = Go("BottomRightCorner");
        gm.bottomRightCornerImage = Sprite(gm.bottomRightCorner, 1f, 1f);
        gm.pauseButton = Go("PauseButton");
        gm.pauseButtonSprite = Sprite(gm.pauseButton, 0.5f, 0.5f);
        CircleCollider2D pauseCollider = Circle(gm.pauseButton, 0.25f);
        gm.scoreContainer = Go("ScoreContainer");
        gm.scoreText = Text("ScoreText", gm.scoreContainer.transform);
        gm.scoreAnimator = Add<Animator>(gm.scoreContainer);
        gm.bonusScore = Go("BonusScore", gm.scoreContainer.transform, 0, -0.5f);
        gm.bonusScoreAnimator = Add<Animator>(gm.bonusScore);
        gm.bonusScoreText = Text("BonusScoreText", gm.bonusScore.transform);
        gm.maximumScoreContainer = Go("MaximumScoreContainer");
        gm.maximumScoreText = Text("MaximumScoreText", gm.maximumScoreContainer.transform);
        gm.coinCountContainer = Go("CoinCountContainer");
        gm.coinCountText = Text("CoinCountText", gm.coinCountContainer.transform);

        // Gift box with the progress bar that GameManager, the box and the unlock popup share.
        GameObject box = Go("GiftBox", null, 2f, 3.4f, 0, true, "GiftBox");
        CircleCollider2D boxCollider = Circle(box, 0.3f);
        Add<Animator>(box);
        GiftBoxController gb = gm.giftBoxController = Add<GiftBoxController>(box);
        gb.giftBoxOnImage = Go("GiftBoxOn", box.transform, 0, 0, 0, false);
        gb.giftBoxOffImage = Go("GiftBoxOff", box.transform);
        gb.tutorHand = Go("TutorHand", box.transform, -0.3f, -0.3f, -2, false);
        gb.tutorHandImage = Sprite(gb.tutorHand, 0.5f, 0.5f);
        // One progress bar object assigned to GameManager, the gift box and the unlock popup, so a
        // fill change made by any of them is seen by all three.
        CircularProgressBar bar = gm.circularProgressBar = gb.circularProgressBar = mc.circularProgressBarOnPopup =
            Add<CircularProgressBar>(Go("CircularProgressBar", box.transform));
        // The fill's x scale is the shown fraction, so it starts at 0, an empty bar.
        bar.fill = Go("Fill", bar.transform).transform;
        bar.fill.localScale = new Vector3(0, 1, 1);
        gb.transparentLayer = layer;
        gb.popupHammerGiftTutorial = mc.popupHammerGiftTutorial;
        gb.popupBrushGiftTutorial = mc.popupBrushGiftTutorial;
        gb.unlockPrice = mc.unlockPrice;
        gb.unlockFree = mc.unlockFree;
        gb.unlockPriceText = Text("UnlockPriceText", mc.unlockPrice.transform);

        GameObject trash = Go("TrashCan", null, -2f, -3.9f, 0, true, "TrashCan");
        CircleCollider2D trashCollider = Circle(trash, 0.45f);
        Add<Animator>(trash);
        gm.trashController = Add<TrashController>(trash);
        gm.trashController.popupTrashTutorial = mc.popupTrashTutorial;
        gm.trashController.transparentLayer = layer;
        Add<ParticleSystem>(Go("RingBreakFX", trash.transform));
        gm.trashPriceText = Text("TrashPriceText", trash.transform, 0, -0.6f);

        // Upcoming slots below the board (slot 0 unused) and the board's parent.
        float[] slotX = { 0, 0, 1.2f, 2f };
        // Length 4 so that slots can be indexed 1 to 3; index 0 stays null. Slots 1, 2 and 3 sit
        // at x 0, 1.2 and 2 on the row y -3.9.
        gm.nextRingTransform = new Transform[4];
        for (int i = 1; i < 4; i++) gm.nextRingTransform[i] = Go("NextRingSlot" + i, null, slotX[i], -3.9f).transform;
        gm.upcomingRing = gm.nextRingTransform[1].gameObject;
        gm.grid = Go("Grid").transform;
        // The trash, gift box and pause colliders handed to GameManager under the name
        // collidersToTurnoff.
        gm.collidersToTurnoff = new CircleCollider2D[] { trashCollider, boxCollider, pauseCollider, null };
        // Six RGBA colors, from white at index 0 onward, given to GameManager by index.
        gm.colorArray = new Color[] { new Color(1, 1, 1, 1), new Color(0, 0.4f, 1, 1), new Color(0.1f, 0.8f, 0.2f, 1),
            new Color(0.9f, 0.1f, 0.1f, 1), new Color(1, 0.5f, 0, 1), new Color(1, 0.9f, 0, 1) };

        // Prefabs: active templates under an inactive holder, so their clones are active.
        Transform prefabs = Go("Prefabs", null, 0, 0, 0, false).transform;
        gm.gridPrefab = Cell(prefabs);
        gm.ringPrefab = Ring(prefabs, "Ring");
        gm.ringPrefabHD = Ring(prefabs, "Ring_HD");
        string[] gifts = { "BlueBrush", "GreenBrush", "RedBrush", "OrangeBrush", "YellowBrush", "Hammer", "GoldenHammer" };
        gb.giftPrefabs = new GameObject[gifts.Length];
        gb.giftPrefabsHD = new GameObject[gifts.Length];
        for (int i = 0; i < gifts.Length; i++)
        {
            // The first five names are brushes, so i < 5 gives them the BrushGift tag, and the two
            // hammers get HammerGift; each gift has a plain and an _HD template at the same index.
            gb.giftPrefabs[i] = Gift(prefabs, gifts[i], i < 5);
            gb.giftPrefabsHD[i] = Gift(prefabs, gifts[i] + "_HD", i < 5);
        }

        // The only step that differs between the two scenes.
        if (bestMatch) Add<BestmatchPlayer>(Go("BestmatchPlayer"));
        // Must run last, once every component of the scene is in made.
        FillBlanks();
    }

    static GameObject Cell(Transform holder)
    {
        // Tagged GridCell; its manager gets a 1 by 1 box collider, and hidden highlighter, bomb,
        // explosion and animation children placed in front of the cell at negative z.
        GameObject g = Go("GridCell", holder, 0, 0, 0, true, "GridCell");
        GridManager c = Add<GridManager>(g);
        c.collider = Add<BoxCollider2D>(g);
        c.collider.size = new Vector2(1, 1);
        // Highlighter, bomb and animation children start inactive, so a fresh cell shows nothing
        // over it.
        c.highlighter = Go("Highlighter", g.transform, 0, 0, -0.2f, false);
        c.highlighterAnimator = Add<Animator>(c.highlighter);
        c.bomb = Go("Bomb", g.transform, 0, 0, -0.7f, false);
        c.bombExplosion = Go("BombExplosion", g.transform, 0, 0, -0.7f, false);
        GameObject circle = Go("InnerCircleAnimation", g.transform, 0, 0, -0.6f, false);
        c.innerCircleAnimator = Add<Animator>(circle);
        c.innerCircleRenderer = Sprite(Go("InnerCircle", circle.transform), 0.4f, 0.4f);
        c.outerRingRenderer = Sprite(Go("OuterRing", circle.transform), 0.8f, 0.8f);
        GameObject paint = Go("PaintAnimation", g.transform, 0, 0, -0.6f, false);
        c.paintAnimator = Add<Animator>(paint);
        c.paintAnimationRenderer = Sprite(paint, 1f, 1f);
        return g;
    }

    static GameObject Ring(Transform holder, string name)
    {
        GameObject g = Go(name, holder);
        RingObjectController r = Add<RingObjectController>(g);
        r.ringCollider = Circle(g, 0.35f);
        r.drag = Add<Drag>(g);
        // Drag subscribes to touch events only in OnEnable, so a disabled Drag on the template and
        // its clones does not react to gestures until something enables it.
        r.drag.enabled = false;
        r.outerRingRend = Sprite(Go("OuterRing", g.transform), 0.8f, 0.8f);
        r.innerCircleRend = Sprite(Go("InnerCircle", g.transform, 0, 0, -0.1f), 0.4f, 0.4f);
        string[] images = { "Regular", "Rainbow", "Stone", "CrackedStone", "Bomb" };
        r.ringImage = new GameObject[images.Length];
        // One image child per RingType value in enum order, so ringImage[(int)type] picks the
        // matching one; only Regular (i == 0) starts active.
        for (int i = 0; i < images.Length; i++) r.ringImage[i] = Go(images[i], g.transform, 0, 0, -0.2f, i == 0);
        return g;
    }

    static GameObject Gift(Transform holder, string name, bool brush)
    {
        // The tag follows the brush flag: BrushGift for brushes, HammerGift otherwise.
        GameObject g = Go(name, holder, 0, 0, 0, true, brush ? "BrushGift" : "HammerGift");
        GiftController c = Add<GiftController>(g);
        c.giftCollider = Circle(g, 0.3f);
        // Enabled, unlike the ring's: nothing in the scripts turns a gift's Drag on.
        Add<Drag>(g);
        c.giftImage = Sprite(Go("GiftImage", g.transform), 0.6f, 0.6f);
        c.hammerAnimator = Add<Animator>(Go("HammerAnimator", g.transform));
        c.brushAnimator = Add<Animator>(Go("BrushAnimator", g.transform));
        return g;
    }

    // Art is blank: every serialized engine reference of a game script that is still empty gets
    // a blank object of its type, a child of the script's object (colliders far off-screen).
    static void FillBlanks()
    {
        // Only fields declared by types in the game's own assembly are filled; engine and library
        // classes are left as they are.
        Assembly game = typeof(GameManager).Assembly;
        // The loop iterates over a copy of made.
        foreach (Component c in made.ToArray())
            foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                Type t = f.FieldType;
                // Follows Unity's serialization rule: a public field not marked NonSerialized, or
                // any field marked SerializeField.
                bool serialized = f.IsPublic && !f.IsDefined(typeof(NonSerializedAttribute)) || f.IsDefined(typeof(SerializeField));
                // Skips fields that are not serialized, declared outside the game assembly, filled
                // at run time, abstract, outside the UnityEngine or TMPro namespaces, not a
                // UnityEngine.Object, one of the bare base types Component, Behaviour or
                // MonoBehaviour, or already set.
                if (!serialized || f.DeclaringType.Assembly != game || runtimeFields.Contains(f.Name) || t.IsAbstract
                    || (t.Namespace != "UnityEngine" && t.Namespace != "TMPro") || !typeof(Object).IsAssignableFrom(t)
                    || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)
                    || f.GetValue(c) as Object != null) continue;
                Object blank;
                // GameObjects and components get a child object named after the field; a plain
                // asset type such as AudioClip is created directly instead.
                if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))
                {
                    GameObject g = Go(f.Name, c.transform);
                    // Collider blanks are moved to (1000, 1000) in world space, so touches on the
                    // visible scene do not hit them.
                    if (typeof(Collider2D).IsAssignableFrom(t)) g.transform.position = new Vector3(1000, 1000, 0);
                    // A GameObject field gets the child itself, a Transform field gets the child's
                    // transform, and any other component type is added to the child.
                    blank = t == typeof(GameObject) ? g : t == typeof(Transform) ? g.transform
                        : g.AddComponent(t);
                }
                else
                {
                    // The true argument lets a non-public parameterless constructor be used; the
                    // field name becomes the object's name.
                    blank = (Object)Activator.CreateInstance(t, true);
                    blank.name = f.Name;
                }
                f.SetValue(c, blank);
            }
    }
}
