/*
 * Connects to Photon with the project settings and joins the lobby, so room list updates arrive
 * and are drawn as one UI row per room. Join creates or joins the room chosen in GlobalRefrences,
 * but only once the user is logged in. After a join, the MainGame scene is loaded. Coroutines then
 * wait for that scene to become active, and then for the room to fill, before a random character
 * prefab is spawned over the network.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Photon.Pun;
using Photon.Realtime;
using TMPro;
using UnityEngine.SceneManagement;

public class PunManagerLobby : MonoBehaviourPunCallbacks{

    public List<RoomInfo> roomList = new List<RoomInfo>();
    [SerializeField]
    public GameObject RoomsPref;
    [SerializeField]
    public RectTransform content;
    [SerializeField]
    public GameObject[] CharactersPref;
    
    private void Start(){
        // Keeps this object alive through LoadLevel, so that SeeIfLoaded and Wait keep running in
        // the MainGame scene.
        DontDestroyOnLoad(this.gameObject);
        PhotonNetwork.ConnectUsingSettings();
    }
    
    public override void OnConnectedToMaster(){
        // OnRoomListUpdate only arrives while the client is in the lobby.
        PhotonNetwork.JoinLobby();
    }
    
    /// <summary>
    /// Photon passes only changed rooms here, so each replaces its old entry and removed ones leave.
    /// </summary>
    public override void OnRoomListUpdate(List<RoomInfo> rooms){
        foreach(RoomInfo info in rooms){
            roomList.RemoveAll(r => r.Name == info.Name);
            if(!info.RemovedFromList) roomList.Add(info);
        }
        Refresh();
    }
    public void Refresh(){
        //Destorys all children childrens in content UI
        if(content.GetComponentsInChildren<RectTransform>()!=null){
            // GetComponentsInChildren also returns the content object's own RectTransform, which
            // is skipped below so that only the room rows are destroyed.
            RectTransform[] children=content.GetComponentsInChildren<RectTransform>();
            foreach(RectTransform child in children){
                if(child == content) continue;
                Destroy(child.gameObject);
            }
        }
        
        //Instantiate rooms prefab in content
        foreach(RoomInfo i in roomList){
            GameObject g = Instantiate(RoomsPref,content);
            TMP_Text[] texts = g.GetComponentsInChildren<TMP_Text>();
            // Which text gets which value depends on the order of the TMP_Text children in the
            // prefab: the first gets the room name, the second the count, such as "1 / 2".
            texts[0].text = i.Name;
            texts[1].text = i.PlayerCount.ToString() + " / " + i.MaxPlayers.ToString(); 
        }


    }
    
    public void Join(){
        
        if(!GlobalRefrences.isLogedin){
            //Return if the user hasn't logged
            return;
        }
        
        //if Lobby is create room , Lobby is join to join a room
        if(GlobalRefrences.Room == Room.Create){
            // The room's capacity comes from maxPlayers, which is 2 by default, so Wait spawns the
            // player once two players are in.
            PhotonNetwork.CreateRoom(GlobalRefrences.RoomName, new RoomOptions{ MaxPlayers = GlobalRefrences.maxPlayers }, null);
        }
        else if(GlobalRefrences.Room == Room.Join){
            PhotonNetwork.JoinRoom(GlobalRefrences.RoomName);
        }


    }
    public override void OnJoinedRoom(){
        

        // The scene does not switch at once, so its arrival is polled below.
        PhotonNetwork.LoadLevel("MainGame");
        StartCoroutine(SeeIfLoaded());
	}
    
    IEnumerator SeeIfLoaded(){
		while(SceneManager.GetActiveScene() != SceneManager.GetSceneByName("MainGame")){
			yield return null;
		}
        StartCoroutine(Wait());

	}
    
    IEnumerator Wait(){
        // Runs once a frame, keeping the wait panel shown with a live count; one of two players
        // shows "Joined : 1/2".
        while(PhotonNetwork.CurrentRoom.PlayerCount < PhotonNetwork.CurrentRoom.MaxPlayers){
            FindObjectOfType<UIRefrences>().waitPanel.SetActive(true);
            FindObjectOfType<UIRefrences>().user.text = string.Format("Joined : {0}/{1}",PhotonNetwork.CurrentRoom.PlayerCount,PhotonNetwork.CurrentRoom.MaxPlayers);
            yield return null;
        }
        if(PhotonNetwork.CurrentRoom.PlayerCount >= PhotonNetwork.CurrentRoom.MaxPlayers){
            // Each client spawns only its own character by prefab name, at the object tagged Spawn
            // Point. The integer Random.Range excludes its upper bound, so any index from 0 to
            // Length-1 can be picked.
            PhotonNetwork.Instantiate(CharactersPref[Random.Range(0,CharactersPref.Length)].name,GameObject.FindGameObjectWithTag("Spawn Point").transform.position,Quaternion.identity);
            FindObjectOfType<UIRefrences>().waitPanel.SetActive(false);
        }
        yield return null;
    }
}
