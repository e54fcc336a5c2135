/*
 * Holds the UI elements assigned in the inspector that other scripts look up at runtime: login
 * fields for SetName, settings dropdowns for Settings, room fields for SetJoinOrCreate, countdown
 * text for CountdownTrigger, and the wait panel for the lobby manager.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIRefrences : MonoBehaviour
{

    ///Login Manager

    [Header("Login")]
    [SerializeField]
    public GameObject loginPanel;
    [SerializeField]
    public TMP_InputField playerName;
    [SerializeField]
    public TMP_InputField playerMail;
    [SerializeField]
    public TMP_Text Create;
    [SerializeField]
    public Button CreateButton;
    [SerializeField]
    public Button LoginButton;
    [SerializeField]
    public TMP_InputField playerPassword;

    ///Settings Manager

    [Header("Settings")]
    [SerializeField]
    public TMP_Dropdown resolution;
    [SerializeField]
    public TMP_Dropdown graphics;
    [SerializeField]
    public Toggle fullScreen;

    [Header("RoomName")]
    [SerializeField]
    public TMP_InputField roomNameSet;
    /// <summary>
    /// Its value is passed to JoinOrCreate, where 0 means join and 1 means create.
    /// </summary>
    [SerializeField]
    public TMP_Dropdown room;

    [Header("In-Game")]
    [SerializeField]
    public TMP_Text userName;
    [SerializeField]
    public TMP_Text roomName;
    [SerializeField]
    public GameObject pauseMenu;
    [SerializeField]
    public TMP_Text countdown;

    [Header("MainGame")]
    [SerializeField]
    public TMP_Text user;
    [SerializeField]
    public TMP_Text joined;
    [SerializeField]
    public TMP_Text score;
    [SerializeField]
    public TMP_Text healthValue;
    [SerializeField]
    public Slider healthBar;
    [SerializeField]
    public GameObject waitPanel;

}
