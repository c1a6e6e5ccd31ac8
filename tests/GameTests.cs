using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

// The game, typed into the example's scene as a player would.
public class GameTests
{
    Scene s;

    public GameTests()
    {
        // The multiplier is static, so a value set by an earlier test, such as 1.23 in the pause
        // test, would carry into the next without this reset.
        FPSController._lookSensitivityMultiplier = 1;
        s = new Scene();
    }

    void Run(params string[] lines) => lines.ToList().ForEach(s.Run);
    /// <summary>
    /// The short path to a player who can move and jump, used by most tests before they drive the
    /// player.
    /// </summary>
    void WakeUp() => Run("wait 1", "interact", "wait 2.1");
    Vector3 Position => s.player.transform.position;
    Vector3 Velocity => s.player.GetComponent<CharacterController>().velocity;
    /// <summary>
    /// x is pitch and y is yaw, as the look test shows.
    /// </summary>
    Vector2 Rotation => (Vector2)s.player.Get("_currentRotation");
    int Raised(string name) => s.raised.Count(r => r == name);
    /// <summary>
    /// Builds the field name from the word, so "look" reads _lookAllowed.
    /// </summary>
    bool Allowed(string what) => (bool)s.player.Get("_" + what + "Allowed");
    float Blink(string name) => s.blink.GetFloat(name);
    /// <summary>
    /// Adding 0 turns a rounded -0 into 0, so it prints as "0"; the invariant culture keeps the
    /// point as the decimal mark.
    /// </summary>
    static string F(params float[] values) => string.Join(" ", values.Select(v => (System.Math.Round(v, 2) + 0).ToString(CultureInfo.InvariantCulture)));

    [Fact]
    public void WakeUpOpensTheEyesAndUnlocksInOrder()
    {
        Run("wait 0.9");
        // Look opens between 0.9 and 1.9 seconds, while the eyes are still half open.
        Assert.False(Allowed("look"));
        Run("wait 1");
        Assert.True(Allowed("look"));
        Assert.Equal("0.45 0", F(Blink("_Conciousness_Lerp"), Blink("_Animation_Intensity")));
        Run("wait 1.6", "interact", "wait 0.5");
        Assert.Equal(1, Raised("OnPlayerWakeUpPerformed"));
        // After the interact, movement, jump and mute open but interact stays shut and the ambient
        // sound waits.
        Assert.True(Allowed("move") && Allowed("jump") && Allowed("mute") && !Allowed("interact") && !s.ambient.isPlaying);
        Assert.Equal("1 0.25", F(Blink("_Animation_Intensity"), Blink("_Wake_up_Lerp")));
        Run("wait 1.6");
        // 1.6 seconds later interact, the ambient sound and step counting all start.
        Assert.True(s.ambient.isPlaying && Allowed("interact") && (bool)s.player.Get("_shouldStartCountingSteps"));
    }

    [Fact]
    public void LookFollowsInputTimesSensitivityAndStopsAtNinetyDegrees()
    {
        Run("wait 1", "sens 0.5", "look 9 -2", "wait 1");
        // At sensitivity 0.5 for one second, input 9 gives 90 degrees of yaw and -2 gives 20 of
        // pitch: 20 degrees a second per unit at full sensitivity, and a negative vertical input
        // raises x.
        Assert.Equal("90 20", F(Rotation.y, Rotation.x));
        Assert.Equal(20, ((Camera)s.player.Get("_cam")).transform.localRotation.eulerAngles.x, 2);
        Run("look 0 -40", "wait 1");
        // Another -40 for a second would add 400 degrees, so the pitch stops at 90.
        Assert.Equal(90, Rotation.x);
    }

    [Fact]
    public void WalkBuildsSpeedAlongTheFacingAndStopsWhenReleased()
    {
        WakeUp();
        // Yawing 4.5 for a second turns 90 degrees, so forward input runs along +x.
        Run("look 4.5 0", "wait 1", "look 0 0", "move 0 1", "wait 0.1");
        // After 0.1 seconds the speed is already 0.5, and it reaches about 1 by 1.1 seconds.
        Assert.Equal("0.5 0 0", F(Velocity.x, Velocity.y, Velocity.z));
        Run("wait 1");
        Assert.InRange(Velocity.x, 0.99f, 1.11f);
        Run("move 0 0", "wait 0.3");
        Assert.Equal("0 0 0", F(Velocity.x, Velocity.y, Velocity.z));
    }

    [Fact]
    public void JumpIsBufferedAndLandingPlaysParticlesButTheFirstTime()
    {
        Run("wait 0.4");
        // The player starts grounded and the first landing plays no particles.
        Assert.True((bool)s.player.Get("_isGrounded") && !s.land.isPlaying);
        WakeUp();
        Run("jump", "wait 0.2");
        Assert.False((bool)s.player.Get("_isGrounded"));
        Assert.True(Position.y > 0.2f);
        // This jump is pressed in the air and is taken on touchdown: the land particles play and
        // the player is up again.
        Run("wait 0.25", "jump", "wait 0.3");
        Assert.True(s.land.isPlaying);
        Assert.True(Position.y > 0.2f);
        Run("jump", "wait 1");
        Assert.Equal(0, Position.y, 3);
    }

    [Fact]
    public void TheFirstHeadHitOnlyPlaysParticles()
    {
        WakeUp();
        // Walking back 2.45 seconds puts the player under a ceiling for the jump.
        Run("move 0 -1", "wait 2.45", "move 0 0", "wait 0.5", "jump", "wait 0.2");
        Assert.True(s.headHit.isPlaying);
        Assert.Equal(0, Raised("OnPlayerHeadHitPerformed"));
        Run("wait 1", "jump", "wait 1");
        // Only the second hit raises the event and plays its one sound.
        Assert.Equal(1, Raised("OnPlayerHeadHitPerformed"));
        Assert.Single(s.headHitAudio.oneShots);
    }

    [Fact]
    public void InteractUsesOnlyAnInteractableInReach()
    {
        WakeUp();
        // Facing away, interact does nothing and no icon shows.
        Run("look -4.5 0", "wait 1", "look 0 0", "interact");
        Assert.False(s.interactIcon.activeSelf);
        Run("move 0 1", "wait 1", "move 0 0", "wait 0.5");
        Assert.True(s.interactIcon.activeSelf);
        Run("interact");
        Assert.Equal(1, Raised("OnLeverPulled"));
        // Turning 180 degrees (9 for one second) and walking off, the player ends with x between
        // 0.5 and 1.5 and no box in reach.
        Run("look 9 0", "wait 1", "look 0 0", "move 0 1", "wait 2.4", "move 0 0", "wait 0.5", "interact");
        Assert.InRange(Position.x, 0.5f, 1.5f);
        Assert.False(s.interactIcon.activeSelf);
        Assert.Equal(0, Raised("OnLockedBoxOpened"));
    }

    [Fact]
    public void PauseFreezesTheGameAndResumingAppliesTheSensitivity()
    {
        WakeUp();
        // While paused, time stands still and look, jump and mute do nothing.
        Run("pause", "look 10 0", "jump", "mute", "wait 1");
        Assert.Equal(0, Time.timeScale);
        Assert.True(s.pauseMenu.activeSelf && Cursor.visible);
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        Assert.Equal(0, Rotation.y);
        Assert.Equal(0, Position.y, 3);
        Assert.Equal(0, Raised("OnMuteInputPerformed"));
        s.sensField.text = "1.239";
        Run("pause");
        // 1.239 becomes 1.23, cut to two places rather than rounded to 1.24.
        Assert.Equal(1.23f, FPSController._lookSensitivityMultiplier);
        Assert.False(s.pauseMenu.activeSelf);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        s.sensField.text = "fast";
        Run("pause", "pause");
        // Text that is not a number leaves the multiplier as it was.
        Assert.Equal(1.23f, FPSController._lookSensitivityMultiplier);
        Assert.False(s.pauseMenu.activeSelf);
        Run("sens");
        Assert.Equal(1, FPSController._lookSensitivityMultiplier);
    }

    [Fact]
    public void MuteIsRaisedOnceAfterWakingUp()
    {
        Run("wait 3", "mute");
        // Mute is ignored before the wake-up, then counted once for two presses.
        Assert.Equal(0, Raised("OnMuteInputPerformed"));
        WakeUp();
        Run("mute", "mute");
        Assert.Equal(1, Raised("OnMuteInputPerformed"));
    }

    [Fact]
    public void DeathShowsTheScreenAndRespawnsAtTheSpawn()
    {
        WakeUp();
        Run("move 0 -1", "wait 8.2");
        Assert.False(s.deathScreen.activeSelf);
        // Death shows between 8.2 and 8.9 seconds of walking back and locks movement.
        Run("wait 0.7");
        Assert.True(s.deathScreen.activeSelf);
        Assert.False(Allowed("move"));
        Assert.False(s.wallToDisable.activeSelf);
        Run("wait 1");
        Assert.False(s.deathScreen.activeSelf);
        Assert.Equal(0, Position.z, 3);
        Assert.Equal(0, Blink("_Wake_up_Lerp"));
        Run("move 0 -1", "wait 1");
        // After the respawn at z 0 the player cannot move until woken again.
        Assert.Equal(0, Position.z, 3);
        WakeUp();
        Run("move 0 -1", "wait 9");
        // One raise in all across both deaths.
        Assert.Equal(1, Raised("OnPlayerDeathPerformed"));
    }

    [Fact]
    public void TheEndTriggerShowsTheCreditsAndLocksEverything()
    {
        WakeUp();
        // Walking diagonally back for 5 seconds reaches the end and the credits.
        Run("move -1 -1", "wait 5");
        Assert.True(s.credits.activeSelf);
        Run("wait 1");
        var position = Position;
        Run("pause", "move 0 1", "look 10 0", "wait 1");
        Assert.False(s.pauseMenu.activeSelf);
        // After the end, pause, move and look change nothing.
        Assert.Equal(position.z, Position.z, 3);
        Assert.Equal(0, Rotation.y, 3);
    }

    [Fact]
    public void ImpatienceFiresOnceInsideTheStepWindow()
    {
        WakeUp();
        Run("move 0 1", "wait 3");
        Assert.Equal(1, Raised("OnPlayerImpatientActivity"));
        Run("move 0 -1", "wait 5");
        Assert.Equal(1, Raised("OnPlayerImpatientActivity"));
        // Walking back after the event leaves the wall where the event put it.
        Assert.Equal(1.754f, s.wallToMove.transform.position.z, 3);

        s = new Scene();
        WakeUp();
        Run("move 0 -1", "wait 7");
        Assert.Equal(1, Raised("OnPlayerImpatientActivity"));
        Assert.Equal("5.2 -0.31", F(s.wallToMove.transform.position.x, s.wallToMove.transform.position.z));

        s = new Scene();
        WakeUp();
        // After 21 seconds of waiting, walking either way raises nothing.
        Run("wait 21", "move 0 1", "wait 3", "move 0 -1", "wait 7");
        Assert.Equal(0, Raised("OnPlayerImpatientActivity"));
    }

    [Fact]
    public void NarratorChainsAndCutsLinesAndTheQueueIsEmptiedOnDestroy()
    {
        Run("wait 1");
        Assert.Equal("intro-1", s.narratorAudio.clip.name);
        Assert.True(s.narratorAudio.isPlaying && s.queue.AudioQueueHasElements);
        Run("wait 1");
        Assert.Equal("intro-2", s.narratorAudio.clip.name);
        Run("interact", "wait 0.1");
        // Interact cuts the intro at once for the wake line, and mute cuts a line the same way.
        Assert.Equal("awake-1", s.narratorAudio.clip.name);
        Run("wait 1.3");
        Assert.Equal("nudge-1", s.narratorAudio.clip.name);
        Run("mute", "wait 0.1");
        Assert.Equal("muted-1", s.narratorAudio.clip.name);

        s = new Scene();
        s.player.gameObject.SetActive(false);
        Run("wait 0.1");
        s.player.gameObject.SetActive(true);
        Run("wait 0.5");
        // With the player off for 0.1 seconds, the intro still starts by 0.6 seconds.
        Assert.Equal("intro-1", s.narratorAudio.clip.name);
        Object.Destroy(GameObject.Find("Narrator"));
        Assert.False(s.queue.AudioQueueHasElements);
    }
}
