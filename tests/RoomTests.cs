/*
 * Tests of the lobby's room flow, driven through Play's helpers. Each test starts a fresh engine;
 * most also seed rooms, joins or objects on the stub server over HTTP, as a second player would.
 * They then type and click in the lobby and run frames until a condition holds, which Play.Until
 * fails after ten seconds.
 */
using System.Collections.Generic;
using System.Linq;
using Photon.Pun;
using Photon.Realtime;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class RoomTests
{
    [Fact]
    public void LobbyListsEachRoomWithItsCount()
    {
        // The stub server is shared by all tests, so a unique name keeps this room apart from
        // rooms earlier tests left there.
        string room = Play.Unique("hall");
        Play.Post("/rooms", new { name = room, max = 3, player = "other" });
        Play.Fresh();
        // Re-reads the Rooms children on every call, so it sees entries added by later list
        // updates.
        TMP_Text[] Texts() => Play.Get<RectTransform>("Rooms").GetComponentsInChildren<TMP_Text>();
        Play.Until(() => Texts().Any(t => t.text == room));
        int at = System.Array.FindIndex(Texts(), t => t.text == room);
        // The entry just after the name holds the count: one creator of a room with three places
        // gives "1 / 3".
        Assert.Equal("1 / 3", Texts()[at + 1].text);
        var lobby = Object.FindObjectOfType<PunManagerLobby>();
        // An update naming only another room must leave the existing entry in place.
        lobby.OnRoomListUpdate(new List<RoomInfo> { new RoomInfo { Name = Play.Unique("yard"), MaxPlayers = 2 } });
        Play.Frames(1);
        Assert.Contains(Texts(), t => t.text == room);
        lobby.OnRoomListUpdate(new List<RoomInfo> { new RoomInfo { Name = room, RemovedFromList = true } });
        Play.Frames(1);
        Assert.DoesNotContain(Texts(), t => t.text == room);
    }

    [Fact]
    public void RoomNameAndModeComeFromTheFieldsAndTheFirstModeIsKept()
    {
        Play.Fresh(loggedIn: true);
        Play.Do("type RoomName hall", "click Join");
        Assert.Equal("hall", GlobalRefrences.RoomName);
        Assert.Equal("hall", Play.Text("Room"));
        Assert.Equal(Room.Join, GlobalRefrences.Room);
        // Setting the value without notifying skips the dropdown's handler, so the mode stays
        // Join.
        Play.Get<TMP_Dropdown>("JoinOrCreate").SetValueWithoutNotify(1);
        Play.Do("type RoomName yard", "click Join");
        Assert.Equal("yard", GlobalRefrences.RoomName);
        Assert.Equal(Room.Join, GlobalRefrences.Room);
        // Selecting 0 first makes the later select of 1 a real change, so it reaches the handler
        // and gives Create.
        Play.Do("select JoinOrCreate 0", "select JoinOrCreate 1");
        Assert.Equal(Room.Create, GlobalRefrences.Room);
        Assert.False(PhotonNetwork.InRoom);
    }

    [Fact]
    public void LoggedInPlayerCreatesRoomWaitsForSecondAndSpawns()
    {
        string room = Play.Unique("arena");
        Play.Fresh();
        GlobalRefrences.RoomName = room;
        GlobalRefrences.Room = Room.Create;
        Object.FindObjectOfType<PunManagerLobby>().Join();
        Play.Frames(3);
        // Joining while not logged in stays in the Lobby and enters no room.
        Assert.False(PhotonNetwork.InRoom);
        Assert.Equal("Lobby", SceneManager.GetActiveScene().name);

        Play.SignUp(Play.Unique("p") + "@mail.test", "Carol", "pw");
        Play.Do("type RoomName " + room, "select JoinOrCreate 1", "click Join");
        Play.Until(() => Play.Active("WaitPanel"));
        Assert.Equal("MainGame", SceneManager.GetActiveScene().name);
        // The wait panel shows while the room has one of two players, and no character is spawned
        // yet.
        Assert.Equal("Joined : 1/2", Play.Text("Waiting"));
        Assert.Null(GameObject.FindGameObjectWithTag("Player"));

        Play.Post("/rooms/" + room + "/join", new { player = "second" });
        Play.Until(() => !Play.Active("WaitPanel"));
        GameObject mine = GameObject.FindGameObjectWithTag("Player");
        Assert.True(mine.GetComponent<PhotonView>().IsMine);
        Assert.Equal(GameObject.FindGameObjectWithTag("Spawn Point").transform.position, mine.transform.position);

        // An object owned by the second player must appear as a second Player without a free-look
        // camera.
        Play.Post("/rooms/" + room + "/objects", new { id = Play.Unique("o"), prefab = "Scout", owner = "second", x = 1, y = 0, z = 0 });
        Play.Until(() => GameObject.FindGameObjectsWithTag("Player").Length == 2);
        Play.Frames(1);
        GameObject other = GameObject.FindGameObjectsWithTag("Player").Single(p => p != mine);
        Assert.False(other.GetComponent<PhotonView>().IsMine);
        Assert.Null(other.GetComponentInChildren<Cinemachine.CinemachineFreeLook>());
        Assert.NotNull(mine.GetComponentInChildren<Cinemachine.CinemachineFreeLook>());
    }

    [Fact]
    public void JoinModeEntersAnExistingRoomOnly()
    {
        string room = Play.Unique("den");
        Play.Fresh(loggedIn: true);
        Play.Do("type RoomName " + room, "click Join");
        Play.Frames(3);
        Assert.False(PhotonNetwork.InRoom);
        // The room now exists, so the same click enters it; the count of 2 is the host plus this
        // player.
        Play.Post("/rooms", new { name = room, max = 2, player = "host" });
        Play.Do("click Join");
        Play.Until(() => GameObject.FindGameObjectWithTag("Player") != null);
        Assert.Equal(room, PhotonNetwork.CurrentRoom.Name);
        Assert.Equal(2, PhotonNetwork.CurrentRoom.PlayerCount);
    }
}
