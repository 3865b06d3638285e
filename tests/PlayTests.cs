// Play mode in the Game scene, on a stage of the test's own in the save folder: the player, checkpoints and goal,
// misses, and what each kind of block does.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using ZENDENIA.Core.Model;

public class PlayTests : Session
{
    // Cell (x, y) of this 20 x 10 stage is at world point (x - 10, y - 5); the floor row is y = 0, whose top is at -4.5,
    // so the player (0.6 high) rests on it at y = -4.2.
    static readonly (int x, int y, int id)[] Layout =
    {
        (0, 1, 1), (1, 3, 2), (3, 3, 2), (18, 3, 3), (2, 0, 200), (3, 0, 210), (4, 0, 300), (5, 3, 320), (6, 0, 330),
        (7, 0, 900), (8, 1, 420), (9, 1, 1000), (10, 1, 410), (11, 0, 400), (12, 1, 500), (13, 1, 310), (14, 1, 800),
        (14, 6, 511), (14, 4, 10701), (17, 4, 100), (16, 1, 600), (17, 0, 402), (19, 6, 510), (19, 8, 700),
    };

    /// <summary>
    /// Shortcuts to the player's presenter and body and to the GameManager's play model. Lasers
    /// gathers the beam objects that exist at that moment.
    /// </summary>
    PlayerPresenter Player => Get<PlayerPresenter>("Player(Clone)");
    Rigidbody2D Body => Get<Rigidbody2D>("Player(Clone)");
    PlayModel PlayModel => Get<PlayModel>("GameManager");
    static ZENDENIA.Block.Laser.Laser[] Lasers() => UnityEngine.Object.FindObjectsOfType<ZENDENIA.Block.Laser.Laser>();

    void Play(bool checkpoints = true)
    {
        SaveWithTutorialCleared();
        // The 200 cells are stored top row first, so cell (x, y) is at index (9 - y) * 20 + x. The
        // floor row y = 0 takes indices 180 to 199, and the player at (0, 1) is at 160.
        var data = new int[200];
        for (int x = 0; x < 20; x++) data[180 + x] = 100;
        // Layout entries overwrite the floor where they share a cell, such as block 200 at (2, 0).
        // With checkpoints false, the id 2 entries are left out.
        foreach (var (x, y, id) in Layout) if (checkpoints || id != 2) data[(9 - y) * 20 + x] = id;
        Directory.CreateDirectory(SaveFolder + "/Data/Pack0");
        // Written as plain JSON at the stage 1 path that ClearTests checks after saving, so
        // EnterStage(1) plays this layout.
        File.WriteAllText(SaveFolder + "/Data/Pack0/1", "{\"width\":20,\"height\":10,\"packNumber\":0,\"stageNumber\":1,\"addedBlocks\":[],"
            + "\"initialElectricity\":false,\"data\":[" + string.Join(",", data) + "]}");
        EnterStage(1);
        Run("press PlayButton", "wait 2");
    }

    /// <summary>The player at rest on the cell below (x, y), for the frames given.</summary>
    void StandAt(int x, int y = 0, int frames = 2) => Run($"move Player(Clone) {x - 10} {y - 4.2f}", "wait " + frames);

    [Fact]
    public void PlayModeStartsAndEditModePutsEveryObjectBack()
    {
        Play();
        Assert.Equal(State.Playing, Model.CurrentState.Value);
        // Play mode removes the grid, hides the placed block's star and builds laser beams, and
        // within a second the play music overtakes the edit music.
        Assert.Throws<ArgumentException>(() => Find("Grid"));
        Assert.False(Find(At(14, 4)).transform.Find("Star(Clone)").gameObject.activeSelf);
        Run("wait 1s");
        Assert.True(Get<AudioSource>("BGMPlayer(level0_play)").volume > Get<AudioSource>("BGMPlayer(level0_edit)").volume);
        Assert.NotEmpty(Lasers());

        // Walking left moves at 2 units a second and flips the sprite.
        Run("axis Horizontal -1");
        Assert.Equal(new Vector2(-2, 0), Body.velocity);
        Assert.Equal(-1, Find("Player(Clone)").transform.localScale.x);
        Run("axis Horizontal 0");
        // StandAt(4) puts the player at (-6, -4.2) on the block at (4, 0). The camera then follows
        // the player's point at z -10.
        StandAt(4);
        StandAt(5);
        Assert.Equal(new Vector3(-5, -4.2f, -10), Find("MainCamera").transform.position);
        Run("touch Player(Clone) KeyBlock(Clone)", "touch Player(Clone) CheckPoint(Clone)");
        Assert.False(Get<BoxCollider2D>(At(4, 0)).enabled);

        // Edit mode undoes what play changed: colliders, key and checkpoint return, and the player
        // is back at (-10, -4), cell (0, 1), facing right. The goal closes, the beams go, and the
        // grid and star show again.
        Run("press EditButton", "wait 2");
        Assert.Equal(State.Editing, Model.CurrentState.Value);
        Assert.True(Get<BoxCollider2D>(At(4, 0)).enabled);
        Assert.True(Find("KeyBlock(Clone)").activeSelf);
        Assert.True(Get<SpriteRenderer>("CheckPoint(Clone)").enabled);
        Assert.Equal(new Vector3(-10, -4, 0), Find("Player(Clone)").transform.position);
        Assert.Equal(1, Find("Player(Clone)").transform.localScale.x);
        Assert.Equal("c_deactive", Get<SpriteRenderer>("GoalObject(Clone)").sprite.name);
        Assert.Empty(Lasers());
        Assert.True(Find("Grid").activeSelf);
        Assert.True(Find(At(14, 4)).transform.Find("Star(Clone)").gameObject.activeSelf);
    }

    [Fact]
    public void ThePlayerJumpsOnlyFromGroundUnderItsFeetAndNotWithShiftHeld()
    {
        Play();
        // The player rests on the floor at (1, 0) for 5 frames. Holding Shift stops the jump, and
        // releasing it starts a jump at 4.85.
        StandAt(1, 0, 5);
        Run("keydown LeftShift", "axis Vertical 1");
        Assert.Equal(0, Body.velocity.y);
        Run("keyup LeftShift");
        Assert.Equal(4.85f, Body.velocity.y);
        Assert.Equal(1, Playing("jump"));

        Run("axis Vertical 0");
        // At (1, 2) the player is at (-9, -2.2) with no block under its feet, so it cannot jump.
        StandAt(1, 2, 5);
        Run("axis Vertical 1");
        Assert.Equal(0, Body.velocity.y);
    }

    [Fact]
    public void AJumpPlaysOnlyItsSoundAndEachPressThatCannotJumpPlaysTheMissSoundOnce()
    {
        Play();
        StandAt(1, 0, 5);
        // Holding the jump key on the ground jumps once and plays no miss sound.
        Run("axis Vertical 1", "wait 5");
        Assert.Equal((1, 0), (Playing("jump"), Playing("jump_miss")));

        Run("axis Vertical 0");
        StandAt(1, 2, 5);
        // In the air, a held press plays the miss sound once; only a release and a new press play
        // it a second time.
        Run("axis Vertical 1", "wait 5", "axis Vertical 0", "axis Vertical 1");
        Assert.Equal((1, 2), (Playing("jump"), Playing("jump_miss")));
    }

    [Fact]
    public void EachCheckpointCountsOnceAndTheGoalOpensWhenAllArePassed()
    {
        Play();
        // Touching the goal before every checkpoint is passed keeps the game in Playing.
        Run("touch Player(Clone) GoalObject(Clone)");
        Assert.Equal(State.Playing, Model.CurrentState.Value);
        // Touching, leaving and touching the same checkpoint still counts it only once.
        Run("touch Player(Clone) CheckPoint(Clone)#1", "part Player(Clone) CheckPoint(Clone)#1", "touch Player(Clone) CheckPoint(Clone)#1");
        Assert.Equal(1, PlayModel.PassedCheckPointNumber.Value);
        Assert.Equal("c_deactive", Get<SpriteRenderer>("GoalObject(Clone)").sprite.name);
        Run("touch Player(Clone) CheckPoint(Clone)#2");
        Assert.Equal("c_active", Get<SpriteRenderer>("GoalObject(Clone)").sprite.name);
        Assert.Equal(1, Playing("all_checkpoints"));

        // At the goal the body turns kinematic and stops, even with a move key held.
        Run("part Player(Clone) GoalObject(Clone)", "axis Horizontal 1", "touch Player(Clone) GoalObject(Clone)");
        Assert.Equal(State.Clear, Model.CurrentState.Value);
        Assert.Equal(1, Playing("goal"));
        Assert.True(Body.isKinematic);
        Assert.Equal(Vector2.zero, Body.velocity);
    }

    [Fact]
    public void WithoutCheckpointsTheGoalIsOpenAtOnce()
    {
        // With the id 2 entries left out there is no checkpoint, so the goal is available at once.
        Play(checkpoints: false);
        Assert.True(PlayModel.IsGoalAvailable.Value);
        Run("touch Player(Clone) GoalObject(Clone)");
        Assert.Equal(State.Clear, Model.CurrentState.Value);
    }

    /// <summary>
    /// Falling far below the stage, touching the thorns and touching a laser beam each count as a
    /// miss.
    /// </summary>
    [Theory]
    [InlineData("move Player(Clone) -10 -20")]
    [InlineData("touch Player(Clone) Thorns")]
    [InlineData("touch Player(Clone) laser(Clone)")]
    public void AMissResetsTheStageAndRespawnsThePlayerAtItsStart(string miss)
    {
        Play();
        StandAt(4);
        StandAt(5);
        Run(miss, "wait 2");
        Assert.False(Player.IsAlive.Value);
        Assert.Equal(1, Playing("miss"));
        // The miss fades the screen. Half a second later the player is back at its start and the
        // broken block at (4, 0) is whole; after another half second the player is alive and walks
        // at 2 again.
        Assert.Equal("fade_out-in", Get<Animator>("ScreenEffector").currentState);
        Run("wait 0.5s");
        Assert.Equal(new Vector3(-10, -4, 0), Find("Player(Clone)").transform.position);
        Assert.True(Get<BoxCollider2D>(At(4, 0)).enabled);
        Run("wait 0.5s");
        Assert.True(Player.IsAlive.Value);
        Run("axis Horizontal 1");
        Assert.Equal(new Vector2(2, 0), Body.velocity);
    }

    [Fact]
    public void JumpBlocksThrowThePlayerUpAndCantJumpBlocksHoldItDown()
    {
        Play();
        // The block at (2, 0) has id 200, and standing on it throws the player up at 8.3, against
        // 4.85 for a normal jump.
        StandAt(2);
        Assert.Equal(8.3f, Body.velocity.y);
        Assert.Equal(1, Playing("jumpblock"));

        // No jump can start from the block at (3, 0), id 210, but back on plain floor at (1, 0)
        // the normal jump works again.
        StandAt(3, 0, 5);
        Run("axis Vertical 1");
        Assert.Equal(0, Body.velocity.y);
        StandAt(1, 0, 5);
        Assert.Equal(4.85f, Body.velocity.y);
    }

    [Fact]
    public void BreakBricksAndChikuwaBlocksGiveWay()
    {
        Play();
        StandAt(4);
        // The block at (4, 0) shows beingBroken at once and broken after 0.2 s. It disappears once
        // the player steps off to (5, 0).
        Assert.Equal("beingBroken", Get<SpriteRenderer>(At(4, 0)).sprite.name);
        Run("wait 0.2s");
        Assert.Equal("broken", Get<SpriteRenderer>(At(4, 0)).sprite.name);
        StandAt(5);
        Assert.False(Get<SpriteRenderer>(At(4, 0)).enabled);
        Assert.Equal(1, Playing("block_break"));

        // A hit from below makes the brick block lose both its collider and its sprite.
        Run("touch Player(Clone) BottomCollider", "wait 3");
        Assert.False(Get<BoxCollider2D>("BrickBlock(Clone)").enabled);
        Assert.False(Get<SpriteRenderer>("BrickBlock(Clone)").enabled);

        StandAt(6);
        var chikuwa = Find("ChikuwaBlock(Clone)");
        // Standing on the block at (6, 0) makes it sink at 0.3 a second with its green channel at
        // 0.3. Once it has fallen away it hides and returns to its cell's point (-4, -5).
        Assert.Equal(new Vector2(0, -0.3f), chikuwa.GetComponent<Rigidbody2D>().velocity);
        Assert.Equal(0.3f, chikuwa.GetComponent<SpriteRenderer>().color.g);
        Run("move ChikuwaBlock(Clone) -4 -20", "wait 1");
        Assert.False(chikuwa.GetComponent<SpriteRenderer>().enabled);
        Assert.Equal(new Vector3(-4, -5, 0), chikuwa.transform.position);
    }

    [Fact]
    public void FansPushThePlayerWhileItIsInTheirArea()
    {
        Play();
        // (1, -3) is straight above cell (11, 0), which holds id 400. Inside the fan area the
        // player rises at 6, and outside it the extra jump power drops to 0.
        Run("move Player(Clone) 1 -3", "touch Player(Clone) FanArea", "wait 1");
        Assert.Equal(6, Body.velocity.y);
        Run("move Player(Clone) 1 2", "wait 1");
        Assert.Equal(0, Get<PlayerModel>("Player(Clone)").ExJumpPower);

        // At (9, -4.2) the player is past the fan at (17, 0), id 402, which pushes it along x at
        // 20 * 0.935 = 18.7.
        Run("move Player(Clone) 9 -4.2", "touch Player(Clone) FanArea#2", "wait 1");
        Assert.Equal(20 * 0.935f, Body.velocity.x);
    }

    [Fact]
    public void KeysOpenLockedDoorsAndTheSwitchPowersDoorsAndMirrors()
    {
        Play();
        // Without a key the locked door stays. After the key is touched the door is gone and the
        // key count is back to 0.
        Run("touch Player(Clone) DoorCollider", "wait 1");
        Assert.True(Find("LockedDoor(Clone)").activeSelf);
        Run("touch Player(Clone) KeyBlock(Clone)", "wait 1");
        Assert.Throws<ArgumentException>(() => Find("LockedDoor(Clone)"));
        Assert.Equal(0, PlayModel.HavingKeyNum);

        // Stepping on the block at (7, 0) switches the power on, opens the electric door and turns
        // the placed block at (14, 4) into MirrorBlockL. Stepping off and back on switches the
        // power off again.
        StandAt(7);
        Assert.True(PlayModel.Electricity_On.Value);
        Assert.Equal("openSprite", Get<SpriteRenderer>("ElectricDoorBlock(Clone)").sprite.name);
        Assert.False(Get<BoxCollider2D>("ElectricDoorBlock(Clone)").enabled);
        Assert.Equal("MirrorBlockL", Find(At(14, 4)).name);
        StandAt(5);
        StandAt(7);
        Assert.False(PlayModel.Electricity_On.Value);
        Assert.Equal(1, Playing("power_off"));
        Assert.True(Get<BoxCollider2D>("ElectricDoorBlock(Clone)").enabled);
    }

    [Fact]
    public void LaserBeamsStopAtBlocksTurnAtMirrorsAndFollowAMirrorThatTurns()
    {
        Play();
        var beams = Lasers();
        Assert.Contains(beams, l => l.transform.position.x == 6 && l.transform.position.y == -1);
        Assert.DoesNotContain(beams, l => l.transform.position.x > 6.5f && l.transform.position.y == -1);
        Assert.Contains(beams, l => l.transform.position.x == 10 && l.transform.position.y == 3);

        // After the switch turns the mirror, beams appear at x 3 and x 8, with none left at x 5 on
        // that row and none anywhere at x 10.
        StandAt(7, 0, 3);
        beams = Lasers();
        Assert.Contains(beams, l => l.transform.position.x == 3 && l.transform.position.y == -1);
        Assert.DoesNotContain(beams, l => l.transform.position.x == 5 && l.transform.position.y == -1);
        Assert.Contains(beams, l => l.transform.position.x == 8 && l.transform.position.y == 3);
        Assert.DoesNotContain(beams, l => l.transform.position.x == 10);
    }

    [Fact]
    public void ASensorWithSomethingInItShowsTheSchrodingerBlocks()
    {
        Play();
        Assert.False(Get<BoxCollider2D>("SchrodingerBlock(Clone)").enabled);
        // A box touching the sensor turns it on and makes the SchrodingerBlock solid. Moving the
        // box away turns both off and plays sensor_off.
        Run("touch BoxBlock(Clone) SensorBlock(Clone)", "wait 2");
        Assert.Equal("sensor_On", Get<SpriteRenderer>("SensorBlock(Clone)").sprite.name);
        Assert.True(PlayModel.IsSensorOn.Value);
        Assert.True(Get<BoxCollider2D>("SchrodingerBlock(Clone)").enabled);
        Assert.Equal("sensorOn", Get<SpriteRenderer>("SchrodingerBlock(Clone)").sprite.name);

        Run("part BoxBlock(Clone) SensorBlock(Clone)", "wait 2");
        Assert.False(PlayModel.IsSensorOn.Value);
        Assert.False(Get<BoxCollider2D>("SchrodingerBlock(Clone)").enabled);
        Assert.Equal(1, Playing("sensor_off"));
    }

    [Fact]
    public void BoxesArePushedByTheWalkingPlayerAndCrushAGroundedPlayerBelow()
    {
        Play();
        var box = Get<Rigidbody2D>("BoxBlock(Clone)");
        Assert.False(box.isKinematic);
        // Walking right into the box's left side pushes it at the player's own speed of 2, and the
        // box stops when the player stops.
        Run("move Player(Clone) 5.2 -4.2", "axis Horizontal 1", "touch Player(Clone) LeftSide", "wait 1");
        Assert.Equal(2, box.velocity.x);
        Run("axis Horizontal 0", "part Player(Clone) LeftSide", "wait 1");
        Assert.Equal(0, box.velocity.x);

        // StandAt(16) puts the player at (6, -4.2). A box placed just above it and touching its
        // Bottom kills the grounded player, and a box that falls below the stage is deactivated.
        StandAt(16, 0, 2);
        Run("move BoxBlock(Clone) 6 -3", "touch Player(Clone) Bottom", "wait 1");
        Assert.False(Player.IsAlive.Value);
        Run("move BoxBlock(Clone) 6 -20", "wait 1");
        Assert.False(box.gameObject.activeSelf);
    }
}
