using UnityEngine;
using TMPro;
using Photon.Pun;

public class SetName : MonoBehaviour
{
    ///Need For Access All Indispensible UI Refrences
    public UIRefrences ui;
    ///Objects tagged ActiveWhenLogin as Start found them; hidden ones are no longer found by tag
    GameObject[] loginOnes;

    /// <summary>
    /// Subscribes on enable and unsubscribes on disable so a disabled object never receives request
    /// callbacks.
    /// </summary>
    private void OnEnable() {
        UserInfoRequest.OnSuccess += Confirm;
        UserInfoRequest.OnNotFound += Create;
        UserInfoRequest.OnFound += Login;
    }

    private void OnDisable() {
        UserInfoRequest.OnSuccess -= Confirm;
        UserInfoRequest.OnNotFound -= Create;
        UserInfoRequest.OnFound -= Login;
    }

    private void Start() {
        ui = GetComponent<UIRefrences>();
        ///For Login 
        if(GlobalRefrences.isLogedin){

            ///Activate / Deactivate Specific UI elements active after player has logged in
            GameObject[] ActiveOnes = loginOnes = GameObject.FindGameObjectsWithTag("ActiveWhenLogin");
            foreach(GameObject g in ActiveOnes){
                g.SetActive(true);
            }
            ActiveOnes = GameObject.FindGameObjectsWithTag("ActiveWhenNotLogin");
            foreach(GameObject g in ActiveOnes){
                g.SetActive(false);
            }


            ///Set User Name
            ui.userName.text = GlobalRefrences.playerName;
        }
        else{
            ///Prompt Please Login
            ui.userName.text = "Please Login";

            ///Activate / Deactivate Specific UI elements active Background while not login
            GameObject[] ActiveOnes = GameObject.FindGameObjectsWithTag("ActiveWhenNotLogin");
            foreach(GameObject g in ActiveOnes){
                g.SetActive(true);
            }
            ActiveOnes = loginOnes = GameObject.FindGameObjectsWithTag("ActiveWhenLogin");
            foreach(GameObject g in ActiveOnes){
                g.SetActive(false);
            }


        }

    }

    public void Verify(){
        FindObjectOfType<UserInfoRequest>().VerifyMail(new User { email = ui.playerMail.text});
    }

    ///Set UI active for create account
    public void Create(){
        ui.playerMail.gameObject.SetActive(false);
        ui.playerName.gameObject.SetActive(true);
        ui.playerPassword.gameObject.SetActive(true);
        ui.Create.gameObject.SetActive(true);
        ui.CreateButton.gameObject.SetActive(true);
        // Adds a listener on every call, so repeated calls make one click fire CreateInitiate
        // several times.
        ui.CreateButton.onClick.AddListener(CreateInitiate);
    }

    ///Set UI active for login
    public void Login(){
        ui.playerMail.gameObject.SetActive(false);
        ui.playerPassword.gameObject.SetActive(true);
        // The password field takes the hidden email field's place on screen.
        ui.playerPassword.transform.position = ui.playerMail.transform.position;
        ui.LoginButton.gameObject.SetActive(true);
        ui.Create.gameObject.SetActive(true);
        ui.Create.text = "Login Your Account";
        // Adds a listener on each call, the same as in Create.
        ui.LoginButton.onClick.AddListener(LoginInitiate);
    }

    ///Create User
    public void CreateInitiate(){
        // Reads the email field even though Create hid it, so it sends the value typed before
        // verification.
        FindObjectOfType<UserInfoRequest>().CreateUser(new User{ email = ui.playerMail.text ,password = ui.playerPassword.text});
    }

    ///Login Player
    public void LoginInitiate(){
        FindObjectOfType<UserInfoRequest>().LoginUser(new User{ email = ui.playerMail.text ,password = ui.playerPassword.text});
    }

    /// <summary>
    /// Runs on a successful request: marks the user logged in and sets the Photon nickname used in
    /// rooms.
    /// </summary>
    public void Confirm(){
        GameObject[] ActiveOnes = loginOnes;
            foreach(GameObject g in ActiveOnes){
                g.SetActive(true);
            }
            ActiveOnes = GameObject.FindGameObjectsWithTag("ActiveWhenNotLogin");
            foreach(GameObject g in ActiveOnes){
                g.SetActive(false);
            }
        
        ///Toggle UI
        ui.loginPanel.SetActive(false);
        GlobalRefrences.isInteractableUIEnabled = false;

        ///Set Player As LoggedIn = true
        GlobalRefrences.isLogedin = true;
        ///Set Player Name To Displayed On Screen
        PhotonNetwork.NickName = GlobalRefrences.playerName;
        ui.userName.text = GlobalRefrences.playerName;
    }
}
