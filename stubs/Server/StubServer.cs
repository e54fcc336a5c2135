// Stand-in for the servers the game talks to, in one small web program bound to 127.0.0.1 with its
// data in memory: the user database (users/{key}/UserInfo.json), the sign-in service
// (identitytoolkit/v3/relyingparty/...; the key parameter is not checked) and Photon's rooms (rooms/...).
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

public static class StubServer
{
    class RoomData
    {
        public string Name;
        public int Max;
        public List<string> Players = new List<string>();
        public List<JsonNode> Objects = new List<JsonNode>();
        public object Info => new { Name, PlayerCount = Players.Count, MaxPlayers = Max, Objects = Objects.ToList() };
    }

    public static WebApplication Build(string[] args)
    {
        WebApplicationBuilder builder = WebApplication.CreateBuilder(args);
        builder.Logging.SetMinimumLevel(LogLevel.Warning);
        WebApplication app = builder.Build();
        if (!args.Contains("--urls")) app.Urls.Add("http://127.0.0.1:5080");
        var users = new Dictionary<string, string>();
        var passwords = new Dictionary<string, string>();
        var rooms = new Dictionary<string, RoomData>();
        object gate = new object();
        static async Task<JsonNode> Body(HttpRequest request) => JsonNode.Parse(await new StreamReader(request.Body).ReadToEndAsync());
        static IResult Error(string message) => Results.BadRequest(new { error = new { code = 400, message } });

        // User database: the stored JSON, or null when there is none.
        app.MapGet("/users/{key}/UserInfo.json", (string key) =>
        {
            lock (gate) return Results.Content(users.GetValueOrDefault(key, "null"), "application/json");
        });
        app.MapPut("/users/{key}/UserInfo.json", async (string key, HttpRequest request) =>
        {
            string json = (await Body(request)).ToJsonString();
            lock (gate) users[key] = json;
            return Results.Content(json, "application/json");
        });

        // Sign-in service, whatever the Content-Type.
        app.MapPost("/identitytoolkit/v3/relyingparty/signupNewUser", async (HttpRequest request) =>
        {
            JsonNode body = await Body(request);
            string email = (string)body["email"], password = (string)body["password"];
            lock (gate) if (!passwords.TryAdd(email, password)) return Error("EMAIL_EXISTS");
            // The reply lacks the ID token, refresh token and user ID that the real sign-up
            // service returns, and no WEAK_PASSWORD or INVALID_EMAIL check is made, so a password
            // of any length is accepted.
            return Results.Ok(new { kind = "identitytoolkit#SignupNewUserResponse", email });
        });
        app.MapPost("/identitytoolkit/v3/relyingparty/verifyPassword", async (HttpRequest request) =>
        {
            JsonNode body = await Body(request);
            string email = (string)body["email"] ?? "";
            lock (gate)
                if (!passwords.TryGetValue(email, out string password) || password != (string)body["password"]) return Error("INVALID_LOGIN_CREDENTIALS");
            // As with sign-up, no ID token or user ID comes back, unlike the real verifyPassword
            // reply.
            return Results.Ok(new { kind = "identitytoolkit#VerifyPasswordResponse", email, registered = true });
        });

        // Photon's rooms: the list, create, join, one room with its spawned objects, and spawn.
        app.MapGet("/rooms", () => { lock (gate) return Results.Ok(rooms.Values.Select(r => new { r.Name, PlayerCount = r.Players.Count, MaxPlayers = r.Max }).ToList()); });
        app.MapGet("/rooms/{name}", (string name) =>
        {
            lock (gate) return rooms.TryGetValue(name, out RoomData room) ? Results.Ok(room.Info) : Results.NotFound("no room " + name);
        });
        app.MapPost("/rooms", async (HttpRequest request) =>
        {
            JsonNode body = await Body(request);
            var room = new RoomData { Name = (string)body["name"] ?? "", Max = (int?)body["max"] ?? 0 };
            room.Players.Add((string)body["player"]);
            lock (gate) return rooms.TryAdd(room.Name, room) ? Results.Ok(room.Info) : Results.Conflict("room " + room.Name + " already exists");
        });
        app.MapPost("/rooms/{name}/join", async (string name, HttpRequest request) =>
        {
            string player = (string)(await Body(request))["player"];
            lock (gate)
            {
                if (!rooms.TryGetValue(name, out RoomData room)) return Results.NotFound("no room " + name);
                if (room.Players.Contains(player)) return Results.Ok(room.Info);
                if (room.Max > 0 && room.Players.Count >= room.Max) return Results.Conflict("room " + name + " is full");
                room.Players.Add(player);
                return Results.Ok(room.Info);
            }
        });
        app.MapPost("/rooms/{name}/objects", async (string name, HttpRequest request) =>
        {
            JsonNode spawned = await Body(request);
            lock (gate)
            {
                if (!rooms.TryGetValue(name, out RoomData room)) return Results.NotFound("no room " + name);
                room.Objects.Add(spawned);
                return Results.Ok(spawned);
            }
        });
        return app;
    }
}
