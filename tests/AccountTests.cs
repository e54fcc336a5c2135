using System;
using Xunit;

public class AccountTests
{
    [Fact]
    public void UnknownMailCreatesAccountAndLogsIn()
    {
        Play.Fresh();
        Assert.Equal("Please Login", Play.Text("UserName"));
        Assert.False(Play.Active("Join"));
        Play.Do("type Mail " + Play.Unique("new") + "@mail.test", "click Verify");
        Play.Until(() => Play.Active("CreateButton"));
        Assert.True(Play.Active("Name") && Play.Active("Password"));
        Assert.Equal("Create Your Account", Play.Text("Create"));
        Play.Do("type Name Alice", "type Password secret", "click CreateButton");
        Play.Until(() => GlobalRefrences.isLogedin);
        Assert.Equal("Alice", Play.Text("UserName"));
        Assert.True(Play.Active("RoomName") && Play.Active("JoinOrCreate") && Play.Active("Join"));
        Assert.False(Play.Active("LoginPanel"));
    }

    [Fact]
    public void KnownMailLogsInWithTheRightPasswordOnly()
    {
        // A distinct address for each test keeps sign-up from meeting an account already held in
        // the server's memory, which would be answered with EMAIL_EXISTS.
        string mail = Play.Unique("known") + "@mail.test", failure = null;
        Play.Fresh();
        Play.SignUp(mail, "Bob", "right");
        // The game is reset, but the test relies on the account made by SignUp still being on the
        // server, so this mail is now a known one and the login panel is shown instead of the
        // create panel.
        Play.Fresh();
        Play.Do("type Mail " + mail, "click Verify");
        Play.Until(() => Play.Active("LoginButton"));
        Assert.Equal("Login Your Account", Play.Text("Create"));
        Assert.False(Play.Active("Name"));
        UserInfoRequest.Failure failed = error => failure = error;
        // OnFailure is static, so without the removal in finally this handler would keep writing
        // into a finished test's local variable.
        UserInfoRequest.OnFailure += failed;
        try
        {
            Play.Do("type Password wrong", "click LoginButton");
            // The wrong password has to come back as a failure before the right one is tried; the
            // assertion after it expects exactly "Wrong Password".
            Play.Until(() => failure != null);
        }
        finally { UserInfoRequest.OnFailure -= failed; }
        Assert.Equal("Wrong Password", failure);
        Assert.False(GlobalRefrences.isLogedin);
        Play.Do("type Password right", "click LoginButton");
        Play.Until(() => GlobalRefrences.isLogedin);
        Assert.Equal("Bob", Play.Text("UserName"));
        Assert.True(Play.Active("Join"));
    }

    [Fact]
    public void UnreachableServerOrMissingRecordReportsAFailure()
    {
        string mail = Play.Unique("bare") + "@mail.test", failure = null, server = Environment.GetEnvironmentVariable("STUB_SERVER");
        Play.Fresh();
        UserInfoRequest.Failure failed = error => failure = error;
        UserInfoRequest.OnFailure += failed;
        try
        {
            // Sends requests to a local port where the stub server is not listening, so the Verify
            // step is expected to fail with "Failed Verifying".
            Environment.SetEnvironmentVariable("STUB_SERVER", "http://127.0.0.1:9");
            Play.Do("type Mail " + mail, "click Verify");
            Play.Until(() => failure != null);
            Assert.Equal("Failed Verifying", failure);
            Environment.SetEnvironmentVariable("STUB_SERVER", server);
            // Makes only the sign-in account, with no users/{key}/UserInfo.json record, so the
            // password check passes but fetching the record gives null.
            Play.Post("/identitytoolkit/v3/relyingparty/signupNewUser", new { email = mail, password = "pw" });
            UnityEngine.Object.FindObjectOfType<UserInfoRequest>().LoginUser(new User { email = mail, password = "pw" });
            // Waits for the next failure, whose message differs from the first one.
            Play.Until(() => failure != "Failed Verifying");
        }
        finally
        {
            UserInfoRequest.OnFailure -= failed;
            // Restores the server address even when an assertion above throws, because the
            // variable is process-wide.
            Environment.SetEnvironmentVariable("STUB_SERVER", server);
        }
        Assert.Equal("Failed getting User Info", failure);
        Assert.False(GlobalRefrences.isLogedin);
    }
}
