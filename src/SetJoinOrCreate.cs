using UnityEngine;

public class SetJoinOrCreate : MonoBehaviour
{
    private UIRefrences ui;
    /// <summary>
    /// Once a mode is set, later SetRoomName calls keep the first choice instead of rereading the
    /// dropdown.
    /// </summary>
    private bool isSet = false;
    ///Call SetRoomName In RoomManager Script
    public void SetRoomName(){
        GlobalRefrences.isInteractableUIEnabled = false;
        ///Find UI References Script
        ui = FindObjectOfType<UIRefrences>();
        ///Set Room Name
        GlobalRefrences.RoomName = ui.roomNameSet.text;
        ui.roomName.text = GlobalRefrences.RoomName;
        if(!isSet)JoinOrCreate(ui.room.value);
    }

    ///Call JoinOrCreate With an integer value to set join or create
    public void JoinOrCreate(int indx){
        // Index 0 joins and index 1 creates; any other index leaves Room and isSet unchanged.
        if (indx == 0){
            GlobalRefrences.Room = Room.Join;
            isSet = true;
        }
        else if(indx == 1){
            GlobalRefrences.Room = Room.Create;
            isSet = true;
        }
    }
}
