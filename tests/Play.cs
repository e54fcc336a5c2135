// Test helpers: a fresh engine with the start's scenes, typed commands and frames, and the stub
// server started here on a free loopback port.
using System;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Hosting;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Play
{
    static readonly HttpClient http = new HttpClient();
    static readonly string server;

    /// <summary>Starts the stub server before any helper runs (a static constructor, so not lazily).</summary>
    static Play()
    {
        WebApplication app = StubServer.Build(new[] { "--urls", "http://127.0.0.1:0" });
        app.Start();
        server = app.Urls.First();
        Environment.SetEnvironmentVariable("STUB_SERVER", server);
    }

    /// <summary>A fresh engine with the Lobby loaded and started; the game's shared state as at launch.</summary>
    public static void Fresh(bool loggedIn = false)
    {
        Engine.Reset();
        GlobalRefrences.isLogedin = loggedIn;
        GlobalRefrences.isInteractableUIEnabled = false;
        GlobalRefrences.Room = Room.Join;
        Game.Setup();
        SceneManager.LoadScene("Lobby");
        Frames(2);
    }

    /// <summary>MainGame with a character copied at the Spawn Point, as the lobby spawns it.</summary>
    public static GameObject Player()
    {
        SceneManager.LoadScene("MainGame");
        Frames(1);
        GameObject prefab = UnityEngine.Object.FindObjectOfType<PunManagerLobby>().CharactersPref[0];
        GameObject player = UnityEngine.Object.Instantiate(prefab, GameObject.FindGameObjectWithTag("Spawn Point").transform.position, Quaternion.identity);
        Frames(1);
        return player;
    }

    public static void Do(params string[] commands)
    {
        foreach (string command in commands) Game.Run(command);
    }

    public static void Frames(int count)
    {
        for (int i = 0; i < count; i++) Engine.Frame(Game.FrameTime);
    }

    /// <summary>Runs frames until done holds; fails after ten seconds.</summary>
    public static void Until(Func<bool> done)
    {
        var clock = Stopwatch.StartNew();
        while (!done())
        {
            Assert.True(clock.Elapsed < TimeSpan.FromSeconds(10), "timed out");
            Thread.Sleep(2);
            Engine.Frame(Game.FrameTime);
        }
    }

    public static bool Active(string name) => Engine.LiveObjects().Any(g => g.name == name);
    public static T Get<T>(string name) => Game.Find<T>(name);
    public static string Text(string name) => Get<TMP_Text>(name).text;
    public static string Unique(string what) => what + Guid.NewGuid().ToString("N")[..8];

    /// <summary>Creates an account through the lobby's forms and waits until it is logged in.</summary>
    public static void SignUp(string mail, string name, string password)
    {
        Do("type Mail " + mail, "click Verify");
        Until(() => Active("CreateButton"));
        Do("type Name " + name, "type Password " + password, "click CreateButton");
        Until(() => GlobalRefrences.isLogedin);
    }

    /// <summary>A request of a second player's to the room server.</summary>
    public static void Post(string path, object body) => http.PostAsJsonAsync(server + path, body).Result.EnsureSuccessStatusCode();
}
