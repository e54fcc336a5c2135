// The start: plays the engine's part for the game's scripts. It builds the scenes "Lobby" and
// "MainGame" in code, with the prefabs and the wiring that the scenes would hold, and turns typed
// commands into input, each followed by a frame.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using Cinemachine;
using Photon.Pun;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Game
{
    /// <summary>
    /// Seconds per frame, 30 frames a second; every Engine.Frame call in this file and in
    /// Program.cs passes it, so game time moves by this much for each frame run.
    /// </summary>
    public const float FrameTime = 1f / 30f;

    /// <summary>
    /// Engine.Frame looks the scene name up in Engine.Scenes when it applies a pending load and
    /// then calls the builder, so both scenes must be registered before the first
    /// SceneManager.LoadScene.
    /// </summary>
    public static void Setup()
    {
        Engine.Scenes["Lobby"] = Lobby;
        Engine.Scenes["MainGame"] = MainGame;
    }

    static void Lobby()
    {
        // The constructor adds these components one by one through Engine.Change, so any of them
        // that is a MonoBehaviour gets Awake and OnEnable right here, before the fields below are
        // filled in; only Start, on the next frame, sees the finished wiring.
        var canvas = new GameObject("Canvas", typeof(RectTransform), typeof(UIRefrences), typeof(SetName), typeof(Settings), typeof(UserInfoRequest));
        var ui = canvas.GetComponent<UIRefrences>();
        var settings = canvas.GetComponent<Settings>();
        Transform top = canvas.transform;
        ui.userName = UI<TMP_Text>("UserName", top);
        ui.loginPanel = UI("LoginPanel", top);
        Transform login = ui.loginPanel.transform;
        // The tags group the controls for the scripts; GameObject.FindGameObjectsWithTag returns
        // only active objects, so a tagged control that has been turned off is no longer found by
        // its tag.
        ui.playerMail = UI<TMP_InputField>("Mail", login, "ActiveWhenNotLogin");
        UI<Button>("Verify", login, "ActiveWhenNotLogin").onClick.AddListener(canvas.GetComponent<SetName>().Verify);
        // Made inactive, so Run's Find, which sees only active objects, answers "no active ...
        // named" for these until a script turns them on.
        ui.Create = UI<TMP_Text>("Create", login, active: false);
        ui.Create.text = "Create Your Account";
        ui.playerName = UI<TMP_InputField>("Name", login, active: false);
        ui.playerPassword = UI<TMP_InputField>("Password", login, active: false);
        ui.CreateButton = UI<Button>("CreateButton", login, active: false);
        ui.LoginButton = UI<Button>("LoginButton", login, active: false);
        ui.roomNameSet = UI<TMP_InputField>("RoomName", top, "ActiveWhenLogin");
        ui.room = UI<TMP_Dropdown>("JoinOrCreate", top, "ActiveWhenLogin");
        // The options get indices 0 = Join and 1 = Create, the order of the Room enum, so "select
        // JoinOrCreate 1" picks Create.
        ui.room.AddOptions(new List<string> { "Join", "Create" });
        var join = UI<Button>("Join", top, "ActiveWhenLogin");
        ui.roomName = UI<TMP_Text>("Room", top);
        GameObject rooms = UI("Rooms", top);
        ui.countdown = UI<TMP_Text>("Countdown", top, active: false);
        ui.waitPanel = UI("WaitPanel", top, active: false);
        ui.user = UI<TMP_Text>("Waiting", ui.waitPanel.transform);
        ui.pauseMenu = UI("PauseMenu", top, active: false);
        Transform pause = ui.pauseMenu.transform;
        UI<Button>("Resume", pause).onClick.AddListener(settings.PauseOrPlay);
        ui.resolution = UI<TMP_Dropdown>("Resolution", pause);
        ui.resolution.onValueChanged.AddListener(settings.ResChange);
        ui.graphics = UI<TMP_Dropdown>("Graphics", pause);
        ui.graphics.onValueChanged.AddListener(settings.Quality);
        ui.fullScreen = UI<Toggle>("FullScreen", pause);
        ui.fullScreen.onValueChanged.AddListener(settings.FullScreenToggle);

        // A prefab outside every scene, so Show never lists it and Find never finds it; copies
        // made with Instantiate carry its Title and Count children.
        var row = GameObject.Prefab("RoomRow", typeof(RectTransform));
        UI<TMP_Text>("Title", row.transform);
        UI<TMP_Text>("Count", row.transform);
        var lobby = new GameObject("PunManager").AddComponent<PunManagerLobby>();
        lobby.RoomsPref = row;
        // The cast holds because UI gives every object it makes a RectTransform.
        lobby.content = (RectTransform)rooms.transform;
        // These names are the ones PhotonNetwork.Instantiate takes to find the prefab it copies.
        lobby.CharactersPref = new[] { Character("Knight"), Character("Scout") };
        var setter = new GameObject("RoomSetter").AddComponent<SetJoinOrCreate>();
        ui.room.onValueChanged.AddListener(setter.JoinOrCreate);
        // UnityEvent calls listeners in the order they were added, so on each click SetRoomName
        // runs before lobby.Join.
        join.onClick.AddListener(setter.SetRoomName);
        join.onClick.AddListener(lobby.Join);
    }

    static void MainGame()
    {
        // Centre y = -0.5 and height 1 put the top face at y = 0; it is not a trigger, so the
        // engine's trigger checks skip it.
        Box("Ground", new Vector3(0, -0.5f, 0), new Vector3(40, 1, 40), false);
        // An empty marker at the origin, reached through its tag rather than through a reference.
        new GameObject("Spawn Point") { tag = "Spawn Point" };
        new GameObject("Main Camera", typeof(Camera)) { tag = "MainCamera" }.transform.position = new Vector3(0, 2, -5);
        // Centre (0, 1, 3) with size 2 spans x -1..1, y 0..2, z 2..4, so an object at the origin
        // starts outside and must move about 2 units along +z to enter.
        var win = Box("WinZone", new Vector3(0, 1, 3), new Vector3(2, 2, 2), true).AddComponent<CountdownTrigger>();
        win.OnTimerComplete = Log("You win!");
        win.LeftBeforeComplete = Log("Left WinZone before the countdown ended");
        win.LeftTrigger = Log("Left WinZone");
        // Spans x -4..-2, y 0..2, z -1..1, to the left of the origin and clear of WinZone.
        var forUI = Box("UIZone", new Vector3(-3, 1, 0), new Vector3(2, 2, 2), true).AddComponent<CountdownTrigger>();
        forUI.isForUI = true;
        forUI.OnTimerComplete = Log("Interactable UI on");
        forUI.LeftBeforeComplete = Log("Left UIZone before the countdown ended");
        forUI.LeftTrigger = Log("Left UIZone");
    }

    /// <summary>A character prefab: no art, the components and the child camera that the scripts use.</summary>
    static GameObject Character(string name)
    {
        // Made as a prefab, so none of its scripts run until a copy is made; the PhotonView is
        // needed because spawning sets IsMine on it before the copy turns on.
        var body = GameObject.Prefab(name, typeof(CharacterController), typeof(PlayerMoveManager), typeof(PlayerAnimationController), typeof(Animator), typeof(PhotonView));
        body.tag = "Player";
        var look = new GameObject("FreeLook");
        look.transform.SetParent(body.transform);
        var cam = look.AddComponent<CinemachineFreeLook>();
        // FreeLook reads these axes by name through Input to turn the camera with the mouse.
        cam.m_XAxis.m_InputAxisName = "Mouse X";
        cam.m_YAxis.m_InputAxisName = "Mouse Y";
        return body;
    }

    static GameObject UI(string name, Transform parent, string tag = "Untagged", bool active = true)
    {
        var g = new GameObject(name, typeof(RectTransform)) { tag = tag };
        g.transform.SetParent(parent);
        g.SetActive(active);
        return g;
    }

    /// <summary>
    /// The component is added after SetActive: on an inactive object its Awake and OnEnable wait
    /// until the object is turned on, while on an active one they run inside AddComponent.
    /// </summary>
    static T UI<T>(string name, Transform parent, string tag = "Untagged", bool active = true) where T : Component => UI(name, parent, tag, active).AddComponent<T>();

    static GameObject Box(string name, Vector3 position, Vector3 size, bool trigger)
    {
        var g = new GameObject(name);
        g.transform.position = position;
        var box = g.AddComponent<BoxCollider>();
        box.size = size;
        box.isTrigger = trigger;
        return g;
    }

    /// <summary>
    /// Each call makes a new UnityEvent with a single listener, so the zones' events share no
    /// listeners.
    /// </summary>
    static UnityEvent Log(string message)
    {
        var e = new UnityEvent();
        e.AddListener(() => Debug.Log(message));
        return e;
    }

    /// <summary>Runs one typed command, then a frame.</summary>
    public static void Run(string line)
    {
        // At most three parts, so the last one keeps its spaces: "type Name Sir Knight" gives w[2]
        // = "Sir Knight"; a blank line gives w[0] = "", which the empty case handles.
        string[] w = line.Trim().Split(' ', 3);
        try
        {
            switch (w[0])
            {
                // With no text after the name, the field is cleared.
                case "type": Find<TMP_InputField>(w[1]).text = w.Length > 2 ? w[2] : ""; break;
                case "click": Find<Button>(w[1]).onClick.Invoke(); break;
                case "select": Find<TMP_Dropdown>(w[1]).value = int.Parse(w[2]); break;
                case "toggle": Find<Toggle>(w[1]).isOn = w[2] == "on"; break;
                // Key names match without regard to case, so "press space" gives KeyCode.Space; an
                // unknown name throws ArgumentException, which is caught below.
                case "press": Input.Press(Enum.Parse<KeyCode>(w[1], true)); break;
                case "hold": Input.Hold(Enum.Parse<KeyCode>(w[1], true)); break;
                case "release": Input.Release(Enum.Parse<KeyCode>(w[1], true)); break;
                case "show": Console.Write(Show()); break;
                case "wait":
                    // The loop starts at 1 and the frame at the end of Run adds one more, so "wait
                    // 1" runs 29 frames here plus 1, which is 30 frames or one second at
                    // FrameTime; "wait 0" runs only the final frame. The 33 ms sleep keeps real
                    // time close to game time, so web requests started in a frame have time to
                    // finish.
                    for (int i = 1; i < float.Parse(w[1]) * 30; i++)
                    {
                        Thread.Sleep(33);
                        Engine.Frame(FrameTime);
                    }
                    break;
                case "": break;
                default: Console.WriteLine("unknown command: " + w[0]); break;
            }
        }
        catch (Exception e) when (e is ArgumentException || e is FormatException || e is IndexOutOfRangeException)
        {
            // Only input errors are caught: a missing word, a bad number or key name, or Find
            // finding nothing. The message is printed and the game goes on, while any other
            // exception leaves Run.
            Console.WriteLine(e.Message);
        }
        // Every line, even a blank, unknown or failed one, ends with one frame, so each command
        // moves the game forward by at least FrameTime.
        Engine.Frame(FrameTime);
    }

    /// <summary>The first active object of that name with a T.</summary>
    public static T Find<T>(string name) => Engine.LiveObjects().Where(g => g.name == name).Select(g => g.GetComponent<T>()).FirstOrDefault(c => c != null)
        ?? throw new ArgumentException("no active " + typeof(T).Name + " named " + name);

    /// <summary>The active objects with their texts and values, then the state the jobs change.</summary>
    public static string Show()
    {
        var s = new StringBuilder("scene " + SceneManager.GetActiveScene().name + "\n");
        // Writes one line per object and then one per active child, two spaces deeper at each
        // level; an inactive child is left out together with its whole subtree.
        void Describe(Transform t, string indent)
        {
            s.Append(indent + t.name);
            // Each component adds its suffix in the order the components were added, and a
            // component that matches no case adds nothing; Animator floats print with two
            // decimals, so 1.5 shows as 1.50.
            foreach (Component c in t.gameObject.GetComponents<Component>())
                s.Append(c switch
                {
                    TMP_Text text => " \"" + text.text + "\"",
                    TMP_InputField field => " [input \"" + field.text + "\"]",
                    TMP_Dropdown d => " [" + string.Join(" | ", d.options.Select((o, i) => (i == d.value ? "*" : "") + o.text)) + "]",
                    Toggle toggle => toggle.isOn ? " [on]" : " [off]",
                    Button => " [button]",
                    PhotonView view => view.IsMine ? " mine" : " remote",
                    PlayerMoveManager player => " at " + t.position + " " + player.characterState.playerState,
                    Animator a => " " + string.Join(" ", a.parameters.Select(p => p.Key + "=" + (p.Value is float f ? f.ToString("0.00") : p.Value))),
                    CinemachineFreeLook => " camera",
                    _ => ""
                });
            s.Append('\n');
            for (int i = 0; i < t.childCount; i++)
                if (t.GetChild(i).gameObject.activeInHierarchy) Describe(t.GetChild(i), indent + "  ");
        }
        // Roots are live objects without a parent; prefabs are in no scene, so they are left out.
        foreach (GameObject g in Engine.LiveObjects().Where(g => g.transform.parent == null).ToList()) Describe(g.transform, "");
        // Ends with the cursor, the time scale and the display settings, none of which belong to
        // an object.
        s.Append($"cursor {(Cursor.visible ? "visible" : "hidden")} {Cursor.lockState}, time scale {Time.timeScale}, resolution {Screen.currentResolution}, ");
        s.Append($"full screen {(Screen.fullScreen ? "on" : "off")}, quality level {QualitySettings.GetQualityLevel()}\n");
        return s.ToString();
    }
}
