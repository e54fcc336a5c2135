using UnityEngine;

public class SetJoinOrCreate : MonoBehaviour
{
    private UIRefrences ui;
    /// <summary>
    /// Once a mode is set, later SetRoomName calls keep the first choice instead of rereading the
    /// dropdown.
    /// </summary>
    private bool Set = false;
    ///Call SetRoomName In RoomManager Script
    public void SetRoomName(){
        GlobalRefrences.isInteractableUIEnabled = false;
        ///Find UI References Script
        ui = FindObjectOfType<UIRefrences>();
        ///Set Room Name
        GlobalRefrences.RoomName = ui.roomNameSet.text;
        ui.roomName.text = GlobalRefrences.RoomName;
        if(!Set)JoinOrCreate(ui.room.value);
    }

    ///Call JoinOrCreate With an integer value to set join or create
    public void JoinOrCreate(int indx){
        // Index 0 joins and index 1 creates; any other index leaves Room and Set unchanged.
        if (indx == 0){
            GlobalRefrences.Room = Room.Join;
            Set = true;
        }
        else if(indx == 1){
            GlobalRefrences.Room = Room.Create;
            Set = true;
        }
    }
}
