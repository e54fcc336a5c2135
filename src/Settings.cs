using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections.Generic;

public class Settings : MonoBehaviour
{
    [HideInInspector]
    public GameObject pauseMenu;
    private bool isPause = false;
    [HideInInspector]
    public TMP_Dropdown resolution;
    [HideInInspector]
    public TMP_Dropdown graphics;
    [SerializeField]
    public bool isPc;
    /// <summary>
    /// Persists across scenes and pulls its dropdowns and pause menu from the UIRefrences in the
    /// starting scene.
    /// </summary>
    private void Start() {
        DontDestroyOnLoad(this.gameObject);
        pauseMenu = FindObjectOfType<UIRefrences>().pauseMenu;
        graphics = FindObjectOfType<UIRefrences>().graphics;
        resolution = FindObjectOfType<UIRefrences>().resolution;

        List < string > options = new List<string> ();

        graphics.ClearOptions ();
        isPc = true;
        // Quality 0 matches the first dropdown entry, so "PC High" maps to level 0 and "PC Low" to
        // level 1.
        QualitySettings.SetQualityLevel(0);

        options.Add ("PC High");
        options.Add ("PC Low");


        graphics.AddOptions (options);

        GlobalRefrences.resolutions = Screen.resolutions;
        resolution.ClearOptions ();

        List < string > resolutionOptions = new List<string>();

        int crntResIndex = 0;

        // Preselects the entry whose size matches the current screen; the first match index is
        // kept only until a later equal size overrides it.
        for (int i = 0; i < GlobalRefrences.resolutions.Length; i++)
        {
            string option = GlobalRefrences.resolutions[i].width + "x" + GlobalRefrences.resolutions[i].height;
            resolutionOptions.Add(option);

            if (GlobalRefrences.resolutions[i].width == Screen.currentResolution.width && GlobalRefrences.resolutions[i].height == Screen.currentResolution.height) {
                crntResIndex = i;
            }
        }
        
        resolution.AddOptions(resolutionOptions);
        resolution.value = crntResIndex;
        resolution.RefreshShownValue();
    }
    ///Update Checks for ANY Inputs/Events For Pausing The Game
    private void Update() {

        ///Pause and Play Method Only Works When IsInteractableUIEnabled = false

        ///If isPause = true and IsInteractableUIEnabled =  true It Will Play And Disable Pause Menu
        if(isPause && GlobalRefrences.isInteractableUIEnabled){
            // Interactable UI forces an unpause, so pause and interactable UI are never active
            // together.
            PauseOrPlay();         
        }

        // Escape toggles pause only while the interactable UI is off.
        if(Input.GetKeyDown(KeyCode.Escape) && !GlobalRefrences.isInteractableUIEnabled){
            PauseOrPlay();
        }
    }


    ///Call PauseOrPlay() To Set isPause True Or False And Enable/Disable Pause Menu
    public void PauseOrPlay(){
        ///If Is Paused
        if(isPause){
            ///Disable Pause Menu
            pauseMenu.SetActive(false);
            ///Set Time To Run
            isPause = false;
            ///Set Time To Normal
            Time.timeScale = 1.0f;
        }

        ///If Game Is Not Paused
        else {
            ///Enable Pause Menu
            isPause = true;
            pauseMenu.SetActive(true);
            ///Dont Run Time
            Time.timeScale = 0.0f;
        }

    }
    ///Changing Resoultion And Fullscreen
    public void ResChange(int ResIndx)
    {
        // ResIndx is the dropdown index, which lines up with the resolutions array filled in
        // Start.
        Resolution res = GlobalRefrences.resolutions[ResIndx];
        Screen.SetResolution(res.width, res.height, Screen.fullScreen);
    }

    public void FullScreenToggle(bool isFullScreen)
    {
        Screen.fullScreen = isFullScreen;
    }

    public void Quality(int quality)
    {
        if (isPc){
            QualitySettings.SetQualityLevel(quality);
        }else if (!isPc){
            // Non-PC options are offset by two, so option 0 maps to quality level 2.
            QualitySettings.SetQualityLevel(quality + 2);
        }
    }
}
