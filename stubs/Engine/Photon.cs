// Stand-in for Photon PUN (Photon.Pun, Photon.Realtime): the rooms live in stubs/Server at the
// setting STUB_SERVER. A kept handler object's Update polls them and makes every callback inside the
// frame loop. Only the members the scripts, the start and the tests call.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json;
using Photon.Realtime;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Photon.Realtime
{
    public class RoomInfo
    {
        public string Name { get; set; }
        public int PlayerCount { get; set; }
        public int MaxPlayers { get; set; }
        public bool RemovedFromList { get; set; }
    }

    public class Room : RoomInfo
    {
        public List<SpawnedObject> Objects { get; set; } = new List<SpawnedObject>();
    }

    /// <summary>A networked object as the room server records it.</summary>
    public class SpawnedObject
    {
        public string Id { get; set; }
        public string Prefab { get; set; }
        public string Owner { get; set; }
        public float X { get; set; }
        public float Y { get; set; }
        public float Z { get; set; }
    }

    public class RoomOptions
    {
        public int MaxPlayers;
    }

    public class TypedLobby { }
}

namespace Photon.Pun
{
    public class PhotonView : Behaviour
    {
        public bool IsMine { get; internal set; }
    }

    public class MonoBehaviourPun : MonoBehaviour
    {
        public PhotonView photonView => GetComponent<PhotonView>();
    }

    public class MonoBehaviourPunCallbacks : MonoBehaviourPun
    {
        public virtual void OnConnectedToMaster() { }
        public virtual void OnRoomListUpdate(List<RoomInfo> roomList) { }
        public virtual void OnJoinedRoom() { }
    }

    class PhotonHandler : MonoBehaviour
    {
        void Update() => PhotonNetwork.Poll();
    }

    public static class PhotonNetwork
    {
        static readonly HttpClient client = new HttpClient();
        static readonly string me = Guid.NewGuid().ToString("N");
        static bool connecting, inLobby;
        static string lastList, level;
        static HashSet<string> seen = new HashSet<string>();
        static Queue<Action<MonoBehaviourPunCallbacks>> callbacks = new Queue<Action<MonoBehaviourPunCallbacks>>();

        public static string NickName { get; set; }
        public static Room CurrentRoom { get; private set; }
        public static bool InRoom => CurrentRoom != null;

        internal static void Reset()
        {
            connecting = inLobby = false;
            lastList = level = null;
            CurrentRoom = null;
            seen.Clear();
            callbacks.Clear();
        }

        public static bool ConnectUsingSettings()
        {
            var handler = new GameObject("PhotonMono");
            handler.AddComponent<PhotonHandler>();
            UnityEngine.Object.DontDestroyOnLoad(handler);
            return connecting = true;
        }

        /// <summary>
        /// This only sets a flag, and no OnJoinedLobby callback follows, as PUN would make.
        /// </summary>
        public static bool JoinLobby() => inLobby = true;

        /// <summary>
        /// The room is made at once by a blocking call, and a failure returns false with no
        /// OnCreateRoomFailed or OnJoinRoomFailed, unlike PUN, which returns true once the request
        /// is sent and reports failure by callback.
        /// </summary>
        public static bool CreateRoom(string roomName, RoomOptions roomOptions = null, TypedLobby typedLobby = null) =>
            Enter(Call(HttpMethod.Post, "/rooms", new { name = roomName, max = roomOptions?.MaxPlayers ?? 0, player = me }));

        public static bool JoinRoom(string roomName) =>
            Enter(Call(HttpMethod.Post, "/rooms/" + Uri.EscapeDataString(roomName ?? "") + "/join", new { player = me }));

        public static void LoadLevel(string levelName) => SceneManager.LoadScene(level = levelName);

        /// <summary>Copies the prefab of that name as this player's own and records it in the room for the others.</summary>
        public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation)
        {
            var spawned = new SpawnedObject { Id = Guid.NewGuid().ToString("N"), Prefab = prefabName, Owner = me, X = position.x, Y = position.y, Z = position.z };
            seen.Add(spawned.Id);
            Call(HttpMethod.Post, "/rooms/" + Uri.EscapeDataString(CurrentRoom.Name) + "/objects", spawned);
            return Spawn(spawned, true);
        }

        static GameObject Spawn(SpawnedObject spawned, bool mine)
        {
            // The prefab is found by name among objects made with GameObject.Prefab, not loaded
            // from a Resources folder as PUN does.
            GameObject prefab = Engine.Prefabs().FirstOrDefault(p => p.name == spawned.Prefab);
            // The view's owner is set before the copy turns on, so OnEnable already sees IsMine.
            return Engine.Copy(prefab, null, t => { t.position = new Vector3(spawned.X, spawned.Y, spawned.Z); t.GetComponent<PhotonView>().IsMine = mine; });
        }

        static bool Enter(string answer)
        {
            if (answer == null) return false;
            CurrentRoom = JsonConvert.DeserializeObject<Room>(answer);
            inLobby = false;
            callbacks.Enqueue(c => c.OnJoinedRoom());
            return true;
        }

        /// <summary>One frame of the network: connects, makes the queued callbacks, follows the lobby's list and the room.</summary>
        internal static void Poll()
        {
            if (connecting)
            {
                connecting = false;
                if (Call(HttpMethod.Get, "/rooms", null) == null) return;
                callbacks.Enqueue(c => c.OnConnectedToMaster());
            }
            while (callbacks.Count > 0)
            {
                Action<MonoBehaviourPunCallbacks> callback = callbacks.Dequeue();
                foreach (MonoBehaviourPunCallbacks target in Engine.Live<MonoBehaviourPunCallbacks>().Where(b => b.enabled).ToList()) callback(target);
            }
            string list = inLobby ? Call(HttpMethod.Get, "/rooms", null) : null;
            if (list != null && list != lastList)
            {
                lastList = list;
                var rooms = JsonConvert.DeserializeObject<List<RoomInfo>>(list);
                callbacks.Enqueue(c => c.OnRoomListUpdate(rooms));
            }
            string room = InRoom ? Call(HttpMethod.Get, "/rooms/" + Uri.EscapeDataString(CurrentRoom.Name), null) : null;
            if (room == null) return;
            CurrentRoom = JsonConvert.DeserializeObject<Room>(room);
            if (level != null && SceneManager.GetActiveScene().name != level) return;
            foreach (SpawnedObject spawned in CurrentRoom.Objects.Where(o => seen.Add(o.Id))) Spawn(spawned, false);
        }

        /// <summary>A request to the room server; the answer's body, or null after logging why it failed.</summary>
        static string Call(HttpMethod method, string path, object body)
        {
            var request = new HttpRequestMessage(method, Engine.ServerBase.TrimEnd('/') + path);
            if (body != null) request.Content = new StringContent(JsonConvert.SerializeObject(body), System.Text.Encoding.UTF8, "application/json");
            try
            {
                using HttpResponseMessage response = client.Send(request);
                string text = new System.IO.StreamReader(response.Content.ReadAsStream()).ReadToEnd();
                if (response.IsSuccessStatusCode) return text;
                Debug.Log("Photon: " + path + " failed: " + text);
            }
            catch (HttpRequestException e)
            {
                Debug.Log("Photon: no connection to " + Engine.ServerBase + ": " + e.Message);
            }
            return null;
        }
    }
}
