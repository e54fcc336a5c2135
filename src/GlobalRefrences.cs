/*
 * Static state shared by all scripts and kept across scene loads: login and user data, the chosen
 * room and join-or-create mode, the local player and camera, and tuning values.
 */
using Cinemachine;
using TMPro;
using UnityEngine;

///All Variables / Methods Are Static

public static class GlobalRefrences
{
    public static bool isLogedin;
    public static User user;
    public static UserInfo userInfo;
    public static string playerName;
    public static string RoomName;
    public static Room Room;
    public static bool isInteractableUIEnabled = false;
    public static GameObject myPlayer;
    public static CinemachineFreeLook myPlayerCam;
    public static Resolution[] resolutions;
    public static int maxPlayers = 2;
    /// <summary>
    /// Seconds the trigger countdown starts from; it subtracts one per second, so 10 gives ten
    /// ticks.
    /// </summary>
    public static float connectCountdown = 10f;
}
