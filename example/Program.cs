// The start: does Unity's part for the game's scripts and no more. It builds in code the objects that the
// scripts look up (no scene file ships), sets their Inspector fields, activates them as a scene load would,
// runs frames of a fixed length and takes typed commands, one a line:
//   click NAME   press the button of that name on screen (active, not shrunk to nothing)
//   tap N        press the pointer over the mole of hole N (0 to 8) and release it a frame later
//   wait S       run S seconds of frames
//   show         print what the screen shows
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using cn.sharesdk.unity3d;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds the one live scene. Load rebuilds it from nothing and Run drives it, both through Engine,
/// so Run needs a Load first, as Main does. Each Load sets canvas and game anew.
/// </summary>
public static class Scene
{
    /// <summary>
    /// Each frame the host runs lasts this many seconds, so wait 1 runs 50 frames and a tap spans
    /// two frames (0.04 s).
    /// </summary>
    public const float FrameLength = 0.02f;
    const string Usage = "commands: click NAME, tap N (0 to 8), wait SECONDS, show";
    /// <summary>
    /// Set by Application.quitting through the static constructor. Main's loop and the wait command
    /// stop on it, and Load clears it.
    /// </summary>
    public static bool quit;
    public static Transform canvas;
    public static GameControll game;

    /// <summary>
    /// The handler is added once per process, before Scene is first used. Engine.LoadScene leaves
    /// Application.quitting alone, so later Loads keep it.
    /// </summary>
    static Scene() => Application.quitting += () => quit = true;

    /// <summary>
    /// Each object gets a RectTransform and is parented without keeping its world position, so x
    /// and y are offsets from the parent. Its scripts get Awake and OnEnable at once only if the
    /// parent chain is already active.
    /// </summary>
    static GameObject Make(string name, Transform parent, float x, float y, params Type[] components)
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        go.transform.localPosition = new Vector3(x, y, 0);
        foreach (var type in components) go.AddComponent(type);
        return go;
    }

    static Button MakeButton(string name, Transform parent, float x, float y) => Make(name, parent, x, y, typeof(Image), typeof(Button)).GetComponent<Button>();

    static Text MakeText(string name, Transform parent, float x, float y) => Make(name, parent, x, y, typeof(Text)).GetComponent<Text>();

    static Sprite[] Sprites(params string[] names) => names.Select(n => new Sprite { name = n }).ToArray();

    /// <summary>
    /// Builds an inactive frame animation at the canvas root. Its Image starts on the frame whose
    /// name sorts first, e.g. chuizi_1 of chuizi_1 to chuizi_3.
    /// </summary>
    static RectTransform MakeAnimation(string name, int fps, params string[] frames)
    {
        var go = Make(name, canvas, 0, 0, typeof(Image), typeof(AnimImage));
        var anim = go.GetComponent<AnimImage>();
        anim.sprites = Sprites(frames);
        anim.fps = fps;
        anim.sort = true;
        go.GetComponent<Image>().sprite = anim.sprites.OrderBy(s => s.name).First();
        go.SetActive(false);
        return (RectTransform)go.transform;
    }

    /// <summary>Drops what ran before, loads the game's one scene and runs its first frame.</summary>
    public static void Load()
    {
        // quit is reset after the drop, so a quit raised in the earlier scene does not end the new
        // one.
        Engine.LoadScene();
        quit = false;
        var camera = new GameObject("Main Camera", typeof(Camera));
        camera.tag = "MainCamera";
        camera.transform.localPosition = new Vector3(0, 0, -10);
        var root = new GameObject("Canvas", typeof(RectTransform));
        // The root stays inactive while the tree is built, so no script gets Awake or OnEnable
        // before every Inspector field below is set. Activating the root near the end then wakes
        // them, as a scene load does.
        root.SetActive(false);
        canvas = root.transform;
        root.AddComponent<Canvas>().worldCamera = camera.GetComponent<Camera>();

        // One material is enough: Show reads materials[0] of every Renderer.
        var background = Make("Background", canvas, 0, 0, typeof(Renderer), typeof(FlowController)).GetComponent<Renderer>();
        background.materials = new[] { new Material() };

        // Panel_Game is made inactive once it is set up. Activating the root skips it, so its
        // scripts get Awake, OnEnable and Start only when the panel itself is activated.
        // Panel_Start is handed it as panel_Game.
        var gamePanel = Make("Panel_Game", canvas, 0, 0, typeof(AudioSource), typeof(TakePhoto), typeof(GameControll));
        game = gamePanel.GetComponent<GameControll>();
        game.canvas = root.GetComponent<Canvas>();
        game.buttonList = new List<Button>();
        game.mouseParentList = new List<RectTransform>();
        game.btnParentList = Make("btnParentList", gamePanel.transform, 0, -100).transform;
        // Nine holes in a 3 x 3 grid. Hole i sits at column i % 3 - 1 and row 1 - i / 3, spaced
        // 300 in x and 250 in y, so hole 0 is at (-300, 250) and hole 8 at (300, -250), both
        // relative to btnParentList at (0, -100).
        for (int i = 0; i < 9; i++)
        {
            var hole = Make("hole" + i, game.btnParentList, (i % 3 - 1) * 300, (1 - i / 3) * 250);
            var mask = Make("mask", hole.transform, 0, 0);
            // The mole must stay the first child of mask, and mask the first child of its hole,
            // because tap reaches it through GetChild(hole).GetChild(0).GetChild(0). Its world
            // position is the hole's plus (0, -40), e.g. (0, -140) for hole 4.
            var mole = Make("mouse", mask.transform, 0, -40, typeof(Image), typeof(Button), typeof(BoxCollider), typeof(Mouse));
            mole.tag = "mouse";
            // Physics.Raycast skips a disabled collider, so this mole can't be hit until a script
            // enables it. The 160 x 100 box is centred on the mole.
            mole.GetComponent<BoxCollider>().enabled = false;
            mole.GetComponent<BoxCollider>().size = new Vector3(160, 100, 1);
            Make("score", mole.transform, 0, 80, typeof(Image)).SetActive(false);
        }
        game.txtShowScore = MakeText("txtShowScore", gamePanel.transform, -400, 450);
        game.txtTargetScore = MakeText("txtTargetScore", gamePanel.transform, -200, 450);
        game.txtLevel = MakeText("txtLevel", gamePanel.transform, 0, 450);
        game.timeRemain = MakeText("timeRemain", gamePanel.transform, 200, 450);
        game.timeAll = MakeText("timeAll", gamePanel.transform, 400, 450);
        game.progess = Make("progess", gamePanel.transform, 0, 400, typeof(Slider)).GetComponent<Slider>();
        game.imgTimeCount = Make("imgTimeCount", gamePanel.transform, 0, 0, typeof(Image)).GetComponent<Image>();
        game.imgTimeCount.gameObject.SetActive(false);
        game.timeNumberList = Sprites("time_1", "time_2", "time_3");
        game.audioSource = gamePanel.GetComponent<AudioSource>();
        game.clip = new AudioClip { name = "hit" };
        game.acp_takephoto = new AudioClip { name = "takephoto" };
        game.acd_time = new AudioClip { name = "time" };
        game.takePhoto = gamePanel.GetComponent<TakePhoto>();
        // The scale is set to zero before the panel ever activates. DOTweenAnimation's Awake
        // therefore records zero as the scale its DORewind restores.
        var overlay = Make("overlay", gamePanel.transform, 0, 0, typeof(Image), typeof(DOTweenAnimation));
        overlay.transform.localScale = Vector3.zero;
        game.doAnim = overlay.GetComponent<DOTweenAnimation>();
        game.doAnim.duration = 0.5f;
        gamePanel.SetActive(false);

        var startPanel = Make("Panel_Start", canvas, 0, 0, typeof(Panel_Start)).GetComponent<Panel_Start>();
        startPanel.btn_start = MakeButton("btn_start", startPanel.transform, 0, 100);
        startPanel.btn_help = MakeButton("btn_help", startPanel.transform, 0, 0);
        startPanel.btn_quit = MakeButton("btn_quit", startPanel.transform, 0, -100);
        startPanel.tip = Make("tip", startPanel.transform, 0, 250, typeof(Text)).transform;
        startPanel.tip.GetComponent<Text>().text = "Tap the moles before the time runs out!";
        startPanel.tip.localScale = Vector3.zero;
        startPanel.panel_Game = gamePanel;

        // successTip starts at scale zero. click checks the scale of every parent, so
        // btn_nextLevel and btn_Cancel1 under it are refused until something scales it up.
        var successTip = (RectTransform)Make("successTip", canvas, 0, 0, typeof(Image)).transform;
        successTip.localScale = Vector3.zero;
        // The panel sits 1500 to the left. click does not test position, so its three buttons
        // count as on screen from the start.
        var tipPanel = Make("Panel_NextLevelTip", canvas, -1500, 0, typeof(Image), typeof(Panel_NextLevelTip)).GetComponent<Panel_NextLevelTip>();
        tipPanel.btn_InitLevel = MakeButton("btn_InitLevel", tipPanel.transform, -200, -100);
        tipPanel.btn_Cancel = MakeButton("btn_Cancel", tipPanel.transform, 0, -100);
        tipPanel.ShareButton = MakeButton("ShareButton", tipPanel.transform, 200, -100);
        tipPanel.btn_nextLevel = MakeButton("btn_nextLevel", successTip, -100, -100);
        tipPanel.btn_Cancel1 = MakeButton("btn_Cancel1", successTip, 100, -100);
        tipPanel.successTip = successTip;
        tipPanel.gameControll = game;
        tipPanel.panel_start = startPanel.gameObject;
        tipPanel.ssdk = Make("ShareSDK", canvas, 0, 0, typeof(ShareSDK)).GetComponent<ShareSDK>();
        game.nextLevelTip = tipPanel.transform;
        game.succeccTip = successTip;

        game.chuizi = MakeAnimation("chuizi", 20, "chuizi_1", "chuizi_2", "chuizi_3");
        game.particle = MakeAnimation("particle", 20, "particle_1", "particle_2", "particle_3", "particle_4");
        // Activation sends Awake and then OnEnable to each script in turn, parents before
        // children, skipping Panel_Game and the two animations. The Step that follows runs Start
        // and then Update once on each script now active.
        root.SetActive(true);
        Engine.Step(FrameLength);
    }

    /// <summary>Carries out one typed command.</summary>
    public static void Run(string line)
    {
        // Words after the argument are ignored. An empty line, an unknown command, a tap outside 0
        // to 8 or an unparsable wait all fall through to the usage line.
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        var command = words.Length > 0 ? words[0] : "";
        var argument = words.Length > 1 ? words[1] : "";
        if (command == "click")
        {
            // On screen: active, interactable and not shrunk to nothing by itself or a parent.
            var button = GameObject.Find(argument)?.GetComponent<Button>();
            // Find takes the first active object of that name in creation order. An object found
            // without a Button counts as no button.
            bool shown = button != null && button.interactable;
            // Walks from the button up to the root and stops at the first scale whose x is 0. Only
            // x is tested.
            for (var t = button?.transform; shown && t != null; t = t.parent) shown = t.localScale.x != 0;
            if (!shown) Console.WriteLine($"no button '{argument}' on screen");
            else button.onClick.Invoke();
        }
        else if (command == "tap" && int.TryParse(argument, out int hole) && hole >= 0 && hole < 9)
        {
            // The mole's world position is read at the moment of the tap, so it follows wherever
            // the mole has moved.
            Input.mousePosition = game.btnParentList.GetChild(hole).GetChild(0).GetChild(0).position;
            // Held for one frame, then released for one. Input.NextFrame compares each frame with
            // the one before, so the first Step reports button-down and the second button-up.
            Input.buttonHeld = true;
            Engine.Step(FrameLength);
            Input.buttonHeld = false;
            Engine.Step(FrameLength);
        }
        else if (command == "wait" && float.TryParse(argument, NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds))
        {
            // Seconds are rounded to whole frames, e.g. wait 1 runs 50 Steps. Zero or a negative
            // time runs none.
            for (int i = 0; i < Math.Round(seconds / FrameLength) && !quit; i++) Engine.Step(FrameLength);
        }
        else if (command == "show") Show(canvas, "");
        else Console.WriteLine(Usage);
    }

    /// <summary>
    /// Prints depth first, indented two spaces a level. An inactive object is skipped with all its
    /// children, but one shrunk to zero scale is still printed.
    /// </summary>
    static void Show(Transform t, string indent)
    {
        if (!t.gameObject.activeSelf) return;
        var line = $"{indent}{t.gameObject.name} at {t.position} scale {t.localScale}";
        if (t.GetComponent<Text>() is Text text) line += $" text \"{text.text}\"";
        if (t.GetComponent<Image>() is Image image) line += $" sprite {image.sprite?.name ?? "none"} colour {image.color}";
        if (t.GetComponent<Slider>() is Slider slider) line += $" value {slider.value:F2}";
        if (t.GetComponent<Renderer>() is Renderer renderer)
            line += $" _FlowMapOffset {renderer.materials[0].GetVector("_FlowMapOffset")} _FlowColor {renderer.materials[0].GetColor("_FlowColor")}";
        Console.WriteLine(line);
        for (int i = 0; i < t.childCount; i++) Show(t.GetChild(i), indent + "  ");
    }

    public static void Main()
    {
        // Load runs the first frame before the usage line, so that frame's output comes first.
        // Reading stops at end of input or once quit is set.
        Load();
        Console.WriteLine(Usage);
        string line;
        while (!quit && (line = Console.ReadLine()) != null) Run(line);
    }
}
