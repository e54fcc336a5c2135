/*
 * Signs players up and logs them in through an identity service, then keeps a per-user UserInfo
 * record in a remote store, reporting each outcome through static delegates. Public methods only
 * start coroutines. Create posts the credentials and, on success, writes the record with
 * PutUserInfo. Login checks the password and then reads the record with GetUserInfo. The record
 * path comes from the email with '@' and '.' replaced by '|', and results land in
 * GlobalRefrences.user, userInfo and playerName.
 */
using Newtonsoft.Json;
using System.Collections;
using System;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;

public class UserInfoRequest : MonoBehaviour
{
    public delegate void Success();
    /// <summary>
    /// Static, so every instance reports to the same subscribers; invocations use ?.Invoke, so
    /// having no subscriber is harmless.
    /// </summary>
    public static Success OnSuccess;
    
    public delegate void Failure(string error);
    public static Failure OnFailure;
    
    public delegate void NotFound();
    public static NotFound OnNotFound;

    public delegate void Found();
    public static Found OnFound;


    /// <summary>
    /// Ends in OnFound or OnNotFound when the store answers, and in OnFailure only for connection
    /// or data-processing errors.
    /// </summary>
    public void VerifyMail(User user)    
    {
        StartCoroutine(Verify(user));
    }
    
    public void CreateUser(User user)    
    {
        StartCoroutine(Create(user));
    }


    public void LoginUser(User user)
    {
        StartCoroutine(Login(user));
    }

    IEnumerator Verify(User user)
    {
        using (UnityEngine.Networking.UnityWebRequest www = UnityEngine.Networking.UnityWebRequest.Get("https://userdb.example/users/" + user.email.Replace("@", "|").Replace(".", "|") + "/UserInfo.json"))

        {

            yield return www.SendWebRequest();

            if (www.result == UnityEngine.Networking.UnityWebRequest.Result.Success)
            {
                // A body of the literal text "null" is treated as no record, so it is not
                // deserialised.
                if (www.downloadHandler.text != "null")
                {
                    UserInfo info = JsonConvert.DeserializeObject<UserInfo>(www.downloadHandler.text);
                    
                    // A record that parses but has no mail also counts as not found.
                    if (info.mail != null)
                    {
                        OnFound?.Invoke();
                    }
                    else
                    {
                        OnNotFound?.Invoke();
                    }
                }
                else
                {
                    OnNotFound?.Invoke();
                }
            }

            else if (www.result == UnityEngine.Networking.UnityWebRequest.Result.ProtocolError)
            {
                // An HTTP error status means not found here, not failure.
                OnNotFound?.Invoke();
            }

            else
            {
                OnFailure?.Invoke("Failed Verifying");
                Debug.Log("Fail" + www.result.ToString());
            }

        }
    }
    
    IEnumerator Create(User user)
    {
        // Set before serialising so the flag is part of the JSON body.
        user.returnSecureToken = true;

        using (UnityEngine.Networking.UnityWebRequest www = new UnityEngine.Networking.UnityWebRequest("https://www.googleapis.com/identitytoolkit/v3/relyingparty/signupNewUser?key=YOUR_API_KEY", "POST"))

        {
            // JsonUtility serialises the User's serialisable fields, including returnSecureToken.
            var jsonToSend = new System.Text.UTF8Encoding().GetBytes(JsonUtility.ToJson(user));

            www.uploadHandler = new UploadHandlerRaw(jsonToSend);
        
            yield return www.SendWebRequest();

            if (www.result == UnityEngine.Networking.UnityWebRequest.Result.Success)
            {
                // Needs a UIRefrences in the scene; the typed player name becomes the stored
                // userName.
                GlobalRefrences.user = user;
                GlobalRefrences.playerName = FindObjectOfType<UIRefrences>().playerName.text;
                // OnSuccess for sign-up fires only once this write succeeds; a failed write
                // reports "Failed Posting" although the account exists.
                StartCoroutine(PutUserInfo(new UserInfo { userName = GlobalRefrences.playerName, mail = user.email }));
            }

            else
            {
                OnFailure?.Invoke("Failed Creating");
                Debug.Log("Fail" + www.result.ToString());
            }
            
        }
    }
    
    IEnumerator Login(User user)
    {
        user.returnSecureToken = true;
        
        // Every non-success result, including network errors, is reported as "Wrong Password".
        using (UnityEngine.Networking.UnityWebRequest www = new UnityEngine.Networking.UnityWebRequest("https://www.googleapis.com/identitytoolkit/v3/relyingparty/verifyPassword?key=YOUR_API_KEY", "POST"))
        {
            var jsonToSend = new System.Text.UTF8Encoding().GetBytes(JsonUtility.ToJson(user));

            www.uploadHandler = new UploadHandlerRaw(jsonToSend);
        
            yield return www.SendWebRequest();


            if (www.result == UnityEngine.Networking.UnityWebRequest.Result.Success)
            {

                GlobalRefrences.user = user;
                // OnSuccess for login waits until the record has been read.
                StartCoroutine(GetUserInfo(user));
                
            }

            else
            {
                OnFailure?.Invoke("Wrong Password");
                Debug.Log("Fail" + www.result.ToString());
            }
            
        }
        
    }

    IEnumerator GetUserInfo(User user)
    {
        using (UnityEngine.Networking.UnityWebRequest www = UnityEngine.Networking.UnityWebRequest.Get("https://userdb.example/users/" + user.email.Replace("@", "|").Replace(".", "|") + "/UserInfo.json"))

        {
            www.SetRequestHeader("Content-Type", "application/json");
            
            yield return www.SendWebRequest();


            // Unlike Verify, a "null" body counts as a failure, so a user without a record cannot
            // finish logging in.
            if (www.result == UnityEngine.Networking.UnityWebRequest.Result.Success && www.downloadHandler.text != "null")
            {
                Debug.Log(www.downloadHandler.text);
                GlobalRefrences.userInfo = JsonConvert.DeserializeObject<UserInfo>(www.downloadHandler.text);
                GlobalRefrences.playerName = GlobalRefrences.userInfo.userName;
                
                OnSuccess?.Invoke();

            }
            else
            {
                OnFailure?.Invoke("Failed getting User Info");
                Debug.Log("Failed" + www.result.ToString());
            }

        }
    }

    IEnumerator PutUserInfo(UserInfo user)
    {
        // The body is the Newtonsoft JSON of the UserInfo, and the key is built from its mail the
        // same way as in Verify.
        using (UnityEngine.Networking.UnityWebRequest www = UnityEngine.Networking.UnityWebRequest.Put("https://userdb.example/users/" + user.mail.Replace("@", "|").Replace(".", "|") + "/UserInfo.json", JsonConvert.SerializeObject(user)))

        {

            www.SetRequestHeader("Content-Type", "application/json");

            yield return www.SendWebRequest();

            if (www.result == UnityEngine.Networking.UnityWebRequest.Result.Success) 
            {
                
                // Globals change only after the store accepts the write, so a failed write leaves
                // the previous userInfo in place.
                GlobalRefrences.userInfo = user;
                GlobalRefrences.playerName = GlobalRefrences.userInfo.userName;
                OnSuccess?.Invoke();

            }

            else
            {
                OnFailure?.Invoke("Failed Posting");
                Debug.Log("Fail" + www.result.ToString());
            }
            
        }
       
    }
    
}
