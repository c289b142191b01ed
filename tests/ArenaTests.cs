/*
 * Drives the arena game through typed command strings and checks the resulting scene state with
 * xUnit. Arena.Command runs each command, and the tests then read transforms, rigidbodies,
 * animators, UI text and score bars found through Unity lookups. The assembly attribute runs the
 * tests one at a time, because all of them share the static Arena and InputManager state. The
 * helpers below wrap command sequences and look up players by join index. Game takes a test
 * through the menu to a started round, so most tests begin with players already in the arena.
 */
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts from an empty engine and plays through the example's typed commands.
public class ArenaTests
{
    /// <summary>
    /// xUnit makes a new instance for every test, so this resets the engine before each test runs.
    /// </summary>
    public ArenaTests() => Arena.Start();

    /// <summary>
    /// Runs the lines through Arena.Command in the given order, so a "move" or "aim" is already set
    /// when the following "wait" runs.
    /// </summary>
    static void Do(params string[] lines) => Array.ForEach(lines, line => Arena.Command(line));
    /// <summary>
    /// The index is the join order. It must name a player who has joined, because a missing player
    /// has no gameObject to read.
    /// </summary>
    static GameObject Player(int index) => PlayerInput.GetPlayerByIndex(index).gameObject;
    static Vector3 Position(int index) => Player(index).transform.position;
    /// <summary>
    /// The first child is the bubble: the big-bubble test scales GetChild(0) and reads PlayerBubble
    /// from it. Its x scale serves as the bubble's size.
    /// </summary>
    static float Size(int index) => Player(index).transform.GetChild(0).localScale.x;
    /// <summary>
    /// FindObjectsOfType skips inactive objects, so shots that were deactivated after being
    /// absorbed no longer count.
    /// </summary>
    static Bubble[] Fired() => Object.FindObjectsOfType<Bubble>();
    static string Text(GameObject o) => o.GetComponent<TMP_Text>().text;

    /// <summary>
    /// "wait 4" lets the menu finish scrolling before anyone joins. The short wait after StartGame
    /// lets the arena come up before any test inspects it.
    /// </summary>
    static void Game(params string[] devices)
    {
        Do("StartScroll", "wait 4");
        Array.ForEach(devices, device => Do("join " + device));
        Do("StartGame", "wait 0.02");
    }

    [Fact]
    public void CreditsScrollUpAndBackIgnoringPressesWhileMoving()
    {
        // The first CreditsBack comes at 0.5 s while the menu is still moving, so it is ignored
        // and the menu settles at 720. Only the second press brings it back to 240.
        Do("ShowCredits", "wait 0.5", "CreditsBack", "wait 4");
        Assert.Equal(720, Arena.menu.menu.position.y, 0);
        Do("CreditsBack", "wait 4");
        Assert.Equal(240, Arena.menu.menu.position.y, 0);
    }

    [Fact]
    public void PlayerSelectOpensJoiningAndBackRemovesEveryone()
    {
        Do("StartScroll", "wait 4", "join pad", "join mouse");
        Assert.Equal(-320, Arena.menu.menu.position.x, 0);
        Assert.Equal(2, InputManager.instance.NumberOfPlayers());
        // A join sent 0.1 s after backing out adds nobody, so the count drops to 0 and stays
        // there.
        Do("Startback", "wait 0.1", "join pad");
        Assert.Equal(0, InputManager.instance.NumberOfPlayers());
        Assert.Empty(Object.FindObjectsOfType<PlayerInput>());
    }

    [Fact]
    public void JoinPlacesFrozenPlayersAtTheirSpawnPoints()
    {
        // A join before player select opens creates no PlayerInput.
        Do("join pad");
        Assert.Empty(Object.FindObjectsOfType<PlayerInput>());
        // Move, aim and shoot before StartGame leave both players frozen at their spawn points
        // (-4,3) and (4,3), and no bubble is fired.
        Do("StartScroll", "wait 4", "join pad", "join mouse", "move 0 1 0", "aim 0 1 0", "shoot 0", "wait 1");
        Assert.Equal(new Vector3(-4, 3), Position(0));
        Assert.Equal(new Vector3(4, 3), Position(1));
        Assert.Equal(1, Player(1).GetComponent<PlayerInfo>().GetIndex());
        Assert.Equal(0, Player(1).GetComponent<PlayerInfo>().GetPoints());
        Assert.Empty(Fired());
    }

    [Fact]
    public void AFifthPlayerIsNotAddedAndLookupsOutOfRangeGiveNothing()
    {
        // Asking for the points of a slot nobody holds gives 0 instead of failing.
        Assert.Equal(0, InputManager.instance.GetPointOnPlayer(2));
        // Four pads fill every slot, so the mouse join is the fifth one and is turned away.
        Do("StartScroll", "wait 4", "join pad", "join pad", "join pad", "join pad", "join mouse");
        Assert.Equal(4, InputManager.instance.NumberOfPlayers());
        Assert.Null(InputManager.instance.GetPlayerObject(4));
        Assert.Null(InputManager.instance.GetPlayerObject(-1));
    }

    [Fact]
    public void StartGameLoadsTheArenaWithThePlayersFree()
    {
        Game("pad", "mouse");
        // The test compares with == because Unity's overloaded equality treats a destroyed object
        // as null, and Assert.Null does not.
        Assert.True(Arena.menu == null);
        Assert.Single(Object.FindObjectsOfType<GameManager>());
        Assert.Single(Object.FindObjectsOfType<InputManager>());
        Assert.Equal(2, InputManager.instance.NumberOfPlayers());
        Do("move 0 1 0", "wait 0.5");
        Assert.True(Position(0).x > -3);
    }

    [Fact]
    public void MovementFollowsTheStickUpToMaxSpeedAndStaysOnScreen()
    {
        Game("pad");
        var body = Player(0).GetComponent<Rigidbody2D>();
        // The stick points down. After 0.5 s the speed is between 4 and 6, and after 3 s more the
        // player is held at the lower edge, y = -5. Releasing the stick brings the player to a
        // stop.
        Do("move 0 0 -1", "wait 0.5");
        Assert.True(Position(0).y < 1);
        Assert.InRange(body.velocity.magnitude, 4, 6);
        Do("wait 3");
        Assert.Equal(-5, Position(0).y);
        Do("move 0 0 0", "wait 2");
        Assert.True(body.velocity.magnitude < 0.01f);
    }

    [Fact]
    public void AimPutsThePointerOnTheBubblesEdge()
    {
        Game("pad", "mouse");
        Do("move 0 0 0", "aim 0 0 1", "mouse 640 240");
        var pad = Player(0).GetComponent<MovementController>().aimPointer.transform;
        // The pointer sits Size/1.5 from the player's centre; for example, a size of 1 puts it
        // about 0.667 above the player.
        Assert.Equal(Position(0).y + Size(0) / 1.5f, pad.position.y, 0.01f);
        Assert.Equal(0, pad.rotation.eulerAngles.z, 2);
        var mouse = Player(1).GetComponent<MovementController>().aimPointer.transform;
        Assert.Equal(Size(1) / 1.5f, Vector3.Distance(mouse.position, Position(1)), 0.01f);
        Assert.True(mouse.position.x > 4 && mouse.position.y < 3);
    }

    [Fact]
    public void ShootingFiresABubbleAndKnocksTheShooterBack()
    {
        Game("pad", "mouse");
        Do("aim 0 1 0", "wait 0.1");
        var size = Size(0);
        Do("shoot 0");
        var shot = Assert.Single(Fired()).GetComponent<Rigidbody2D>();
        Assert.Equal(5, shot.velocity.x, 3);
        Assert.Equal(0, shot.velocity.y, 3);
        Assert.True(Player(0).GetComponent<Rigidbody2D>().velocity.x < 0);
        // Each shot takes 0.09 off the squared size. For example, a size of 1 becomes sqrt(0.91),
        // about 0.954.
        Assert.Equal(MathF.Sqrt(size * size - 0.09f), Size(0), 2);
        Assert.Contains("Throw", Player(0).GetComponent<Animator>().triggers);
        Do("mouse 320 0", "shoot 1");
        var mouseShot = Fired().Single(b => b.spawnOrigin == Player(1)).GetComponent<Rigidbody2D>();
        // Aiming the mouse at (320, 0) sends the shot along (-4,-8) normalised. Its x speed is
        // -4/sqrt(80)*5, about -2.236.
        Assert.Equal(new Vector2(-4, -8).normalized.x * 5, mouseShot.velocity.x, 2);
        var big = new GameObject("Big");
        big.transform.localScale = Vector3.one * 2;
        // A scale-2 object passed to ReduceSize kills the bubble within one short wait.
        Player(0).GetComponentInChildren<PlayerBubble>().ReduceSize(big);
        Do("wait 0.02");
        Assert.False(Player(0).GetComponentInChildren<PlayerBubble>().isAlive);
    }

    [Fact]
    public void ShotsNeedAnAimAndStopAtTheLimitUntilOneIsAbsorbed()
    {
        Game("pad", "pad");
        Do("shoot 0");
        Assert.Empty(Fired());
        Assert.Equal(0, Player(0).GetComponent<PlayerInfo>().GetPoints());
        // Six presses fire only five bubbles because five is the limit. After 2 s those five are
        // gone, so the next press leaves a single bubble.
        Do("aim 0 1 0", "shoot 0", "shoot 0", "shoot 0", "shoot 0", "shoot 0", "shoot 0");
        Assert.Equal(5, Fired().Length);
        Do("wait 2", "shoot 0");
        Assert.Single(Fired());
    }

    [Fact]
    public void AnAbsorbedBubbleScoresAndGrowsTheCatcher()
    {
        Game("pad", "mouse");
        Do("aim 0 1 0", "wait 0.1", "shoot 0");
        var shot = Fired().Single().gameObject;
        var size = Size(1);
        Do("wait 1.5");
        // A catch gives the catcher 3 points and a larger bubble, and the animator's BubbleSize
        // follows the new scale.
        Assert.Equal(3, Player(1).GetComponent<PlayerInfo>().GetPoints(), 3);
        Assert.True(Size(1) > size);
        Assert.False(shot.activeSelf);
        Assert.Equal(Size(1), Player(1).GetComponent<Animator>().GetFloat("BubbleSize"), 0.01f);
    }

    [Fact]
    public void ABubbleShrinksUntilItsPlayerDiesOutOfTheWay()
    {
        Game("pad");
        Do("wait 1");
        // With no input the bubble shrinks by 0.025 each second, so a size of 1 is about 0.975
        // after 1 s.
        Assert.Equal(1 - 0.025f, Size(0), 0.01f);
        Do("wait 20");
        Assert.False(Player(0).GetComponentInChildren<PlayerBubble>().isAlive);
        Assert.False(Player(0).GetComponent<Bounding>().enabled);
        // A dead player is moved to (999, 999, 999) and Bounding is switched off, so it stays out
        // of the way.
        Assert.Equal(new Vector3(999, 999, 999), Position(0));
        Assert.Contains("Death", Player(0).GetComponent<Animator>().triggers);
    }

    [Fact]
    public void ABigBubbleShowsItsRiskThenPops()
    {
        Game("pad");
        var bubble = Player(0).transform.GetChild(0);
        bubble.localScale = Vector3.one * 2.5f;
        Do("wait 0.02");
        // A scale of 2.5 sets the shader's _Risk to 0.5, and 3.1 pops the bubble. The burst's
        // particle radius matches that 3.1 scale.
        Assert.Equal(0.5f, bubble.GetComponent<Renderer>().material.GetFloat("_Risk"), 2);
        bubble.localScale = Vector3.one * 3.1f;
        Do("wait 0.1");
        Assert.False(bubble.GetComponent<PlayerBubble>().isAlive);
        Assert.Equal(3.1f, Assert.Single(Object.FindObjectsOfType<ParticleSystem>()).shape.radius, 2);
    }

    [Fact]
    public void TouchingPlayersPushEachOtherApart()
    {
        Game("pad", "pad");
        Do("move 0 1 0", "wait 1.6", "move 0 0 0", "wait 0.5");
        Assert.True(Position(1).x > 4.5f);
    }

    [Fact]
    public void PowerUpsAppearInViewEveryFiveSeconds()
    {
        Game("pad");
        Assert.Single(Object.FindObjectsOfType<PowerUpBase>());
        Do("wait 5");
        var powerUps = Object.FindObjectsOfType<PowerUpBase>();
        Assert.Equal(2, powerUps.Length);
        // Every power-up must lie within |x| <= 6.67 and |y| <= 5.
        Assert.All(powerUps, p => Assert.True(Mathf.Abs(p.transform.position.x) <= 6.67f && Mathf.Abs(p.transform.position.y) <= 5));
    }

    [Fact]
    public void FreezeStopsTheOtherPlayersForItsActiveTime()
    {
        Game("pad", "pad");
        var freeze = Assert.Single(Object.FindObjectsOfType<Freeze>());
        freeze.transform.position = Position(0);
        // Once the freeze is on player 0, player 1 stays at x = 4 for 2 s despite its input. It
        // only moves after a further 1.5 s, by which time the freeze is destroyed.
        Do("wait 0.02", "move 1 -1 0", "wait 2");
        Assert.Equal(4, Position(1).x);
        Do("wait 1.5");
        Assert.True(Position(1).x < 4);
        Assert.True(freeze == null);
    }

    [Fact]
    public void APowerUpLeftAloneDespawnsAndOneTouchedAloneVanishes()
    {
        Game("pad");
        var first = Object.FindObjectsOfType<PowerUpBase>().Single();
        Do("wait 4.9");
        Assert.True(first != null);
        // The first power-up still exists at 4.9 s and is gone by 10.1 s.
        Do("wait 5.2");
        Assert.True(first == null);
        var later = Object.FindObjectsOfType<PowerUpBase>().First();
        later.transform.position = Position(0);
        Do("wait 0.02");
        Assert.True(later == null);
    }

    [Fact]
    public void VodooTurnsTheOtherPlayersAroundForItsActiveTime()
    {
        // This second Start replaces the constructor's setup. With it the first power-up is a
        // Vodoo, which the next line relies on.
        Arena.Start(3);
        Game("pad", "pad");
        Assert.Single(Object.FindObjectsOfType<Vodoo>()).transform.position = Position(0);
        Do("move 1 -1 0", "wait 0.5");
        // Player 1 pushes left, but it ends up past x = 5. After a further 3 s it moves left again
        // by more than 1 in half a second.
        Assert.True(Position(1).x > 5);
        Do("wait 3");
        var x = Position(1).x;
        Do("wait 0.5");
        Assert.True(Position(1).x < x - 1);
    }

    [Fact]
    public void TheRoundCountsDownThenChartsThePoints()
    {
        Game("pad", "mouse");
        Do("wait 1");
        // One second in, the score display reads 9.
        Assert.Equal(9, float.Parse(Text(GameObject.FindGameObjectWithTag("Score"))), 0);
        Do("aim 0 1 0", "wait 0.1", "shoot 0", "mouse 128 384", "shoot 1", "shoot 1", "wait 8.9");
        float[] Bars() => Arena.game.scoreBars.Take(2).Select(b => b.GetComponent<RectTransform>().sizeDelta.y).ToArray();
        Assert.InRange(Bars()[0], 1, 239);
        // Player 0's bar is twice player 1's because of their 6 and 3 points. The final bars give
        // 240 to the leader and 120 to half of that score.
        Assert.Equal(Bars()[0], 2 * Bars()[1], 2);
        Do("wait 8");
        Assert.Equal(new[] { "6", "3" }, Arena.game.scoreText.Take(2).Select(Text));
        Assert.Equal(new[] { 240f, 120f }, Bars());
        // With two players the third column stays hidden.
        Assert.False(Arena.game.scoreColumns[2].activeSelf);
    }

    [Fact]
    public void AScoreTableWithNoPointsKeepsItsBarsFlat()
    {
        Game("pad", "pad");
        Do("wait 11");
        Assert.True(Arena.game.scoreTable.activeSelf);
        // With no points scored, every bar keeps a height of 0.
        Assert.All(Arena.game.scoreBars.Take(2), b => Assert.Equal(0, b.GetComponent<RectTransform>().sizeDelta.y));
    }
}
