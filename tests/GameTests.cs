/*
 * Plays the example's level through the player's input actions and engine steps, then checks
 * velocities, transforms, colours and effect values. xUnit makes a new GameTests for each test, so
 * the level field builds a fresh scene every time, while static state such as Cursor.lockState
 * carries over. Most tests first run 50 steps so that the player, placed half a metre up, has
 * landed; Place then teleports it where a case needs it.
 */
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.HighDefinition;
using UnityEngine.VFX;
using Xunit;

// The stand-in has one scene per process, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test plays the example's level, freshly built, through the player's input actions.
public class GameTests
{
    readonly Level level = Level.Build();
    Rigidbody Body => level.Body;
    MovmentController Movement => level.Movement;

    /// <summary>
    /// Each step is 0.02 s, so Run(50) is one second.
    /// </summary>
    static void Run(int steps)
    {
        for (int i = 0; i < steps; i++) Engine.Step();
    }

    // Puts the player at a standstill somewhere, as a teleport would.
    void Place(float x, float y, float z)
    {
        // Writing the position moves the body at once, unlike MovePosition, which waits for the
        // physics step; zeroing velocity stops earlier motion from carrying on.
        Body.position = new Vector3(x, y, z);
        Body.velocity = Vector3.zero;
    }

    void JumpNow()
    {
        level.Jump.Press();
        level.Jump.Release();
        Run(1);
    }

    [Fact]
    public void MoveSprintsForwardAndWalksSideways()
    {
        Run(50);
        level.Move.SetValue(new Vector2(0, 1));
        Run(50);
        // The third argument is an absolute tolerance, so the z speed must lie between 7.9 and
        // 8.1.
        Assert.Equal(8, Body.velocity.z, 0.1);
        level.Move.SetValue(new Vector2(-1, 0));
        Run(15);
        Assert.Equal(-4.8, Body.velocity.x, 0.1);
    }

    [Fact]
    public void LookTurnsTheBodyAndPitchesTheCamera()
    {
        // Cursor.lockState is static and outlives earlier tests, so it is reset before the check
        // that looking locks it.
        Cursor.lockState = CursorLockMode.None;
        level.Look.SetValue(new Vector2(1, 1));
        Run(6);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        Assert.Equal(10, level.Player.transform.rotation.eulerAngles.y, 0.01);
        Assert.Equal(10, level.Camera.transform.localRotation.eulerAngles.x, 0.01);
    }

    [Fact]
    public void JumpLeavesTheFloorAndAnAirJumpLeansAndCancelsTheFall()
    {
        Run(50);
        JumpNow();
        // JumpPower 7, less one step of gravity (9.81 × 0.02 ≈ 0.2), gives 6.8.
        Assert.Equal(6.8, Body.velocity.y, 0.1);
        Run(50);
        Assert.True(Body.velocity.y < -2);
        level.Move.SetValue(new Vector2(1, 0));
        Run(1);
        JumpNow();
        Assert.Equal(6.1, Body.velocity.y, 0.1);
        Assert.True(Body.velocity.x > 3);
    }

    [Fact]
    public void JumpsNeedTheCooldownAndJumpsLeftWhichTheGroundRefills()
    {
        Run(50);
        JumpNow();
        // JumpCooldown 0.2 s is ten steps, and this second jump comes one step after the first.
        JumpNow();
        Assert.True(Body.velocity.y < 7, "cooldown");
        for (int i = 0; i < 2; i++)
        {
            // 15 steps is 0.3 s, past the cooldown, and AirJumps 2 allows both of these jumps.
            Run(15);
            JumpNow();
            Assert.True(Body.velocity.y > 6, "air jump");
        }
        Run(15);
        float falling = Body.velocity.y;
        JumpNow();
        Assert.True(Body.velocity.y < falling, "no jumps left");
        Run(150);
        JumpNow();
        Assert.True(Body.velocity.y > 6, "refill");
    }

    [Fact]
    public void GrabSlideLowersCapsuleAndCameraAndStopsTheInputDriveUntilReleased()
    {
        Run(50);
        level.Move.SetValue(new Vector2(0, 1));
        Run(50);
        level.GrabSlide.Press();
        Run(20);
        // 8 m/s under SliddingDrag alone: 8 * 0.98^20.
        Assert.Equal(5.34, Body.velocity.z, 0.05);
        Assert.Equal(1.2, level.Player.GetComponent<CapsuleCollider>().height, 0.001);
        Assert.Equal(0.1, level.Camera.transform.localPosition.y, 0.001);
        level.GrabSlide.Release();
        Run(20);
        Assert.Equal(2, level.Player.GetComponent<CapsuleCollider>().height, 0.001);
    }

    [Fact]
    public void WallRunHoldsThePlayerAndAWallJumpPushesAway()
    {
        Run(50);
        // The wall's near face is at x 1.5, so a capsule of radius 0.5 at x 1 touches it, with z
        // 10 inside the wall's 6 to 22.
        Place(1, 3, 10);
        Run(25);
        Assert.True(Movement.WallRunning);
        Assert.True(Body.velocity.y > -1.5, "grip");
        // The target roll is 10 times the camera's right against the wall.
        Assert.InRange(level.Camera.transform.localRotation.eulerAngles.z, 9.5, 10);
        JumpNow();
        Assert.True(Body.velocity.x < -5 && Body.velocity.y > 3 && Body.velocity.z > 3);
    }

    [Fact]
    public void WallJumpOnlyWithinJumpPittyAndRunningOnlyOnRunnableWalls()
    {
        Run(50);
        // 5 steps is 0.1 s off the wall, inside JumpPitty 0.3 s; 20 steps is 0.4 s, outside it.
        foreach (var (away, wallJump) in new[] { (5, true), (20, false) })
        {
            Place(1, 3, 10);
            Run(5);
            // At x 0 the capsule's side is at 0.5, leaving a 1 m gap to the wall's face, so
            // contact ends.
            Place(0, 3, 10);
            Run(away);
            JumpNow();
            Assert.Equal(wallJump, Body.velocity.x < -3);
        }
        level.Wall.GetComponent<Wall>().data.canRun = false;
        Place(1, 3, 10);
        Run(5);
        Assert.False(Movement.WallRunning);
    }

    [Fact]
    public void CanStandAndFlatThresholdDecideWhatIsGround()
    {
        Run(50);
        // The floor has no Wall and follows this shared default, so it stops counting as ground.
        Movement.defaultWallBehaviour.canStand = false;
        Run(1);
        Assert.False(Movement.Grounded, "defaultWallBehaviour");
        // It lies outside the floor's x -5 to 5, with its top at y 0.5, and a new WallData has
        // every flag false.
        var ledge = Level.Box("Ledge", new Vector3(-20, 0, 0), new Vector3(4, 1, 4));
        var rules = ledge.AddComponent<Wall>().data = new WallData();
        // The capsule's bottom, at 1.4 - 1 = 0.4, sits 0.1 into the ledge, which the physics
        // pushes out.
        Place(-20, 1.4f, 0);
        Run(1);
        Assert.False(Movement.Grounded, "canStand");
        rules.canStand = true;
        Place(-20, 1.4f, 0);
        Run(1);
        Assert.True(Movement.Grounded);
        // Tilted 60° about z, the top face's normal has y = cos 60° = 0.5, below FlatThreshold
        // 0.7.
        ledge.transform.rotation = Quaternion.Euler(0, 0, 60);
        Place(-20, 2.3f, 0);
        Run(1);
        Assert.False(Movement.Grounded, "FlatThreshold");
    }

    [Fact]
    public void TheLiftCarriesItsRider()
    {
        Run(50);
        Place(0, 1, 31.5f);
        Run(100);
        Assert.True(Movement.EnviromentVelocity.y > 1);
        Run(200);
        // At the upper stop the lift's top is at 3.75 + 0.25 = 4, and the capsule's centre sits
        // half its height of 2 above that.
        Assert.Equal(5, Body.position.y, 0.05);
    }

    [Fact]
    public void TheLiftWaitsAtEachStopAndLoops()
    {
        var lift = level.Lift.transform;
        Run(100);
        Assert.Equal(-0.25, lift.position.y, 0.001);
        Run(25);
        Assert.True(lift.position.y > 0);
        Run(235);
        Assert.Equal(3.75, lift.position.y, 0.001);
        Run(340);
        Assert.Equal(-0.25, lift.position.y, 0.001);
    }

    [Fact]
    public void FallingIntoThePitRespawnsAtSpawnPoint()
    {
        Run(1);
        Place(0, -24.95f, -10);
        // Set after Place, which zeroes velocity; z -10 lies beyond the floor's end at -5.
        Body.velocity = new Vector3(0, -5, 0);
        Run(2);
        Assert.Equal(1.5, Body.position.y, 0.01);
        Assert.True(Body.velocity.y > -0.3);
    }

    [Fact]
    public void OnlyThePlayerActivatesTheCheckpoint()
    {
        var checkpoint = level.Checkpoint.GetComponent<Checkpoint>();
        var platform = checkpoint.Platform.GetComponent<MeshRenderer>();
        var particles = checkpoint.ParticlesVFX.GetComponent<VisualEffect>();
        var crate = new GameObject("Crate");
        crate.transform.position = new Vector3(0, 20, 24);
        crate.AddComponent<Rigidbody>();
        crate.AddComponent<CapsuleCollider>();
        Run(150);
        Assert.Equal(checkpoint.Inactive, platform.material.color);
        Assert.Equal(new Vector4(1, 0, 0, 1), particles.GetVector4("Color"));
        Place(0, 1, 24);
        Run(1);
        Assert.Equal(checkpoint.Active, platform.material.color);
        Assert.Equal(new Vector4(0, 1, 0, 1), particles.GetVector4("Color"));
        // Vector3 == allows a 1e-5 difference, where Assert.Equal would need exactly equal fields.
        Assert.True(level.Player.GetComponent<PlayerController>().SpawnPoint == new Vector3(0, 2.2f, 24));
    }

    [Fact]
    public void TheEffectRaisesGrainThenPullsTheDistortion()
    {
        var profile = level.Effects.GetComponent<Volume>().profile;
        profile.TryGet(out FilmGrain grain);
        profile.TryGet(out LensDistortion lens);
        Run(1);
        Assert.Equal(0, grain.intensity.value, 0.001);
        Assert.Equal(1, lens.scale.value, 0.001);
        Run(25);
        Assert.Equal(1, grain.intensity.value, 0.001);
        Assert.Equal(1, lens.scale.value, 0.001);
        Run(25);
        Assert.Equal(2, grain.intensity.value, 0.05);
        Assert.Equal(0, lens.scale.value, 0.05);
    }
}
