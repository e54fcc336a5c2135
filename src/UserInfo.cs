/// <summary>
/// What the user database stores for an account.
/// </summary>
public class UserInfo
{
    public string userName;
    public string mail;
}
