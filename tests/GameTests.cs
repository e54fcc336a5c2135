/*
 * Plays the game scene frame by frame and checks walking, running, jumping, the animator
 * parameters, the cursor lock, the pause menu, the display settings and a countdown zone. Keys
 * given as "hold" stay down until released, while "press" lasts a single frame, and Play.Frames
 * and Play.Until advance the game so each assertion reflects the state after those frames. Every
 * test begins with Play.Fresh, so the cursor, the time scale and the static GlobalRefrences fields
 * start over.
 */
using TMPro;
using UnityEngine;
using Xunit;

public class GameTests
{
    [Fact]
    public void PlayerWalksRunsJumpsAndLands()
    {
        Play.Fresh();
        GameObject player = Play.Player();
        var move = player.GetComponent<PlayerMoveManager>();
        Play.Do("hold W");
        Play.Frames(30);
        Assert.Equal(PlayerState.Walking, move.characterState.playerState);
        // Only z may change with W held, and y stays exactly 0 because the ground stops every
        // downward Move at its top.
        Assert.InRange(player.transform.position.z, 0.4f, 0.6f);
        Assert.Equal(0f, player.transform.position.y);
        Play.Do("hold LeftShift");
        float z = player.transform.position.z;
        Play.Frames(30);
        Assert.Equal(PlayerState.Running, move.characterState.playerState);
        // Measured from z as it was when Shift went down, so only the running stretch is counted.
        Assert.InRange(player.transform.position.z - z, 1.8f, 2.2f);
        Play.Do("release W", "release LeftShift", "hold D");
        // Drives the sign-in panel through Play in three cases: an unknown mail leads to account
        // creation, a known mail leads to a password login, and an unreachable server or a missing
        // user record reports a failure. Each test starts from Play.Fresh, gives typed and clicked
        // commands through Play.Do, and uses Play.Until to wait for a condition before checking
        // which panel objects are active and what their text reads. Failure messages are caught by
        // a handler added to the static UserInfoRequest.OnFailure, and it is removed in a finally
        // block so it does not outlive its test.
        Play.Frames(60);
        // eulerAngles keeps each angle in [0, 360), so facing +x reads about 90 whichever way the
        // player turned.
        Assert.InRange(player.transform.eulerAngles.y, 85f, 95f);
        Play.Do("release D", "press Space");
        // Play.Do has already run the jump frame, so the state and the height are checked at once.
        Assert.Equal(PlayerState.Jumping, move.characterState.playerState);
        Assert.True(player.transform.position.y > 0f);
        Play.Frames(10);
        Assert.Equal(PlayerState.Jumping, move.characterState.playerState);
        Play.Frames(60);
        // An exact 0 works because Move places the feet on the box top (to.y = box.Max.y) on the
        // frame the fall would pass it.
        Assert.Equal(0f, player.transform.position.y);
        Assert.Equal(PlayerState.Idle, move.characterState.playerState);
        Play.Do("hold D", "hold LeftShift");
        // Running sideways leaves the ground; once no box lies under the feet nothing stops the
        // fall, and the next check bounds that first drop to under 0.1.
        Play.Until(() => player.transform.position.y < 0f);
        Assert.True(player.transform.position.y > -0.1f);
    }

    [Fact]
    public void AnimatorFollowsTheMoveState()
    {
        Play.Fresh();
        var animator = Play.Player().GetComponent<Animator>();
        Play.Do("hold W");
        Play.Frames(30);
        // SetFloat covers only part of the gap on each call, so Speed approaches 2 from below
        // without passing it; this is why the range ends at the target.
        Assert.InRange(animator.GetFloat("Speed"), 1.9f, 2f);
        Assert.True(animator.GetBool("Grounded"));
        Play.Do("hold LeftShift");
        Play.Frames(30);
        Assert.InRange(animator.GetFloat("Speed"), 3.9f, 4f);
        Play.Do("release W", "release LeftShift");
        Play.Frames(30);
        Assert.InRange(animator.GetFloat("Speed"), 0f, 0.1f);
        Play.Do("press Space");
        Assert.True(animator.GetBool("Jump"));
        Play.Frames(10);
        Assert.True(animator.GetBool("Jump"));
        Play.Frames(60);
        Assert.False(animator.GetBool("Jump"));
        // The test relies on no solid box lying under x = 30, so one frame later the player is no
        // longer grounded.
        animator.transform.position = new Vector3(30, 0, 0);
        Play.Frames(1);
        Assert.False(animator.GetBool("Grounded"));
    }

    [Fact]
    public void EscapeAndLeftCommandFreeTheCursor()
    {
        Play.Fresh();
        Play.Player();
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        Assert.False(Cursor.visible);
        Play.Do("press Escape");
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        Assert.True(Cursor.visible);
        // While the cursor is free the camera's horizontal axis has no input name, so mouse motion
        // does not turn the camera.
        Assert.Equal("", GlobalRefrences.myPlayerCam.m_XAxis.m_InputAxisName);
        Play.Do("press Escape");
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        Assert.Equal("Mouse X", GlobalRefrences.myPlayerCam.m_XAxis.m_InputAxisName);
        // A second Escape locks the cursor again and restores both the input axis name and its
        // speed.
        Assert.Equal(300f, GlobalRefrences.myPlayerCam.m_XAxis.m_MaxSpeed);
        // LeftCommand frees the cursor only for as long as it is held.
        Play.Do("hold LeftCommand");
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        Play.Do("release LeftCommand");
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
    }

    [Fact]
    public void EscapePausesAndResumeGoesOn()
    {
        Play.Fresh();
        Play.Do("press Escape");
        Assert.True(Play.Active("PauseMenu"));
        // The pause freezes the game by setting timeScale to 0.
        Assert.Equal(0f, Time.timeScale);
        Play.Do("click Resume");
        Assert.False(Play.Active("PauseMenu"));
        Assert.Equal(1f, Time.timeScale);
        // The first Escape opens the menu and the second closes it again.
        Play.Do("press Escape", "press Escape");
        Assert.False(Play.Active("PauseMenu"));
    }

    [Fact]
    public void InteractableUIEndsThePauseAndBlocksEscape()
    {
        Play.Fresh();
        Play.Do("press Escape");
        // The flag is set directly, and after one frame the open pause menu is closed.
        GlobalRefrences.isInteractableUIEnabled = true;
        Play.Frames(1);
        Assert.False(Play.Active("PauseMenu"));
        Play.Do("press Escape");
        // While the interactable UI is on, Escape does not pause the game, so timeScale stays at
        // 1.
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void DisplaySettingsChangeResolutionFullScreenAndQuality()
    {
        Play.Fresh();
        Play.Do("press Escape");
        var resolutions = Play.Get<TMP_Dropdown>("Resolution");
        Assert.Equal(new[] { "800x600", "1280x720", "1920x1080" }, resolutions.options.ConvertAll(o => o.text));
        // Index 1 is 1280x720, the resolution that is current at the start.
        Assert.Equal(1, resolutions.value);
        // Index 2 of the list is 1920x1080, which the width assertion below checks.
        Play.Do("select Resolution 2", "toggle FullScreen on", "select Graphics 1");
        Assert.Equal(1920, Screen.currentResolution.width);
        Assert.True(Screen.fullScreen);
        Assert.Equal(1, QualitySettings.GetQualityLevel());
    }

    [Fact]
    public void ZoneCountsDownCompletesOrCancelsWhenLeft()
    {
        Play.Fresh();
        GameObject player = Play.Player();
        bool won = false, left = false;
        Play.Get<CountdownTrigger>("WinZone").OnTimerComplete.AddListener(() => won = true);
        Play.Get<CountdownTrigger>("WinZone").LeftBeforeComplete.AddListener(() => left = true);
        player.transform.position = new Vector3(0, 0, 3);
        Play.Frames(32);
        // After 32 frames inside the zone, the countdown text shows 9 remaining.
        Assert.Equal("Remaining : 9", Play.Text("Countdown"));
        player.transform.position = Vector3.zero;
        // Leaving before the countdown ends fires LeftBeforeComplete and hides the countdown text.
        Play.Frames(1);
        Assert.True(left);
        Assert.False(Play.Active("Countdown"));
        player.transform.position = new Vector3(0, 0, 3);
        Play.Until(() => won);
        Assert.False(Play.Active("Countdown"));
        Assert.False(GlobalRefrences.isInteractableUIEnabled);

        // The test expects that standing at x = -3 turns the interactable UI on, and that while it
        // is on, holding W moves nothing and the cursor stays visible.
        player.transform.position = new Vector3(-3, 0, 0);
        Play.Until(() => GlobalRefrences.isInteractableUIEnabled);
        Play.Do("hold W");
        Play.Frames(10);
        Assert.Equal(-3f, player.transform.position.x);
        Assert.Equal(0f, player.transform.position.z);
        Assert.True(Cursor.visible);
    }
}
