using System;

/// <summary>
/// Sign-in request body; JsonUtility.ToJson sends these fields to the sign-in service.
/// </summary>
[Serializable]
public class User
{
    public string email;
    public string password;
    public bool returnSecureToken;
}
