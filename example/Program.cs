// The start. It does the Unity engine's part: builds a small level in code, feeds the player's
// input from typed lines `KEYS STEPS` and runs the frame loop, printing the state after each line.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Rendering;
using UnityEngine.Rendering.HighDefinition;
using UnityEngine.VFX;
using static System.FormattableString;

// Build empties the scene first; the level it returns is also read by Describe.
var level = Level.Build();
// Whether the last line held 'c', so GrabSlide gets one Press when 'c' appears and one Release
// when it goes, not one per line.
bool sliding = false;
int steps = 0;
for (string line; (line = Console.ReadLine()) != null;)
{
    string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (words.Length == 0) continue;
    string keys = words[0];
    // +1 for the plus key, -1 for the minus key, 0 for both or neither: with "wd", Axis('d', 'a')
    // and Axis('w', 's') are both 1.
    float Axis(char plus, char minus) => (keys.Contains(plus) ? 1 : 0) - (keys.Contains(minus) ? 1 : 0);
    // A diagonal is normalised, as a WASD composite does.
    float x = Axis('d', 'a'), y = Axis('w', 's'), length = MathF.Max(1, MathF.Sqrt(x * x + y * y));
    // With "wd" the length is √2, giving about (0.71, 0.71); one key keeps length 1, and with no
    // keys the floor of 1 keeps the division away from zero.
    level.Move.SetValue(new Vector2(x / length, y / length));
    level.Look.SetValue(new Vector2(Axis('e', 'q'), Axis('r', 'f')));
    if (keys.Contains('c') != sliding)
    {
        sliding = !sliding;
        if (sliding) level.GrabSlide.Press(); else level.GrabSlide.Release();
    }
    // Both events fire before any step, so a 'j' line is one tap, and 'j' on several lines taps
    // once on each.
    if (keys.Contains('j'))
    {
        level.Jump.Press();
        level.Jump.Release();
    }
    // No second word means one step; a second word that is not an integer makes int.Parse throw.
    int count = words.Length > 1 ? int.Parse(words[1]) : 1;
    for (int i = 0; i < count; i++) Engine.Step();
    // Each step is 0.02 s, which gives the t field: 150 steps print t=3.00.
    steps += count;
    Console.WriteLine(Describe());
}

string Describe()
{
    var movement = level.Movement;
    var checkpoint = level.Checkpoint.GetComponent<Checkpoint>();
    var view = level.Camera.transform.localRotation.eulerAngles;
    var profile = level.Effects.GetComponent<Volume>().profile;
    profile.TryGet(out FilmGrain grain);
    profile.TryGet(out LensDistortion lens);
    // jumpCounter is private, so reflection reads it; if no such field exists, GetField gives null
    // and GetValue throws.
    object jumps = typeof(MovmentController).GetField("jumpCounter", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(movement);
    return Invariant($"t={steps * Time.deltaTime:F2} pos={level.Body.position} vel={level.Body.velocity} grounded={movement.Grounded} wallRunning={movement.WallRunning} sliding={movement.GradSliding} height={level.Player.GetComponent<CapsuleCollider>().height:F2} jumps={jumps} yaw={level.Player.transform.rotation.eulerAngles.y:F1} pitch={view.x:F1} roll={view.z:F1} spawn={level.Player.GetComponent<PlayerController>().SpawnPoint} lift={level.Lift.transform.position} platform={checkpoint.Platform.GetComponent<MeshRenderer>().material?.color} particles={checkpoint.ParticlesVFX.GetComponent<VisualEffect>().GetVector4("Color")} grain={grain.intensity.value:F2} lensScale={lens.scale.value:F2}");
}

// The level, as Unity would load it from a scene: y up, the player faces +z.
public class Level
{
    /// <summary>
    /// Build hands each action to the controller through an InputActionReference, so the values the
    /// example and tests set are the ones it reads.
    /// </summary>
    public readonly InputAction Move = new(), Look = new(), Jump = new(), GrabSlide = new();
    public GameObject Player, Camera, Wall, Checkpoint, Lift, Effects;
    public Rigidbody Body => Player.GetComponent<Rigidbody>();
    public MovmentController Movement => Player.GetComponent<MovmentController>();

    public static GameObject Box(string name, Vector3 centre, Vector3 size)
    {
        var box = new GameObject(name);
        box.transform.position = centre;
        box.AddComponent<BoxCollider>().size = size;
        return box;
    }

    static Stop LiftStop(float y)
    {
        var stop = new GameObject("Stop");
        stop.transform.position = new Vector3(0, y, 31.5f);
        return new Stop { transform = stop.transform, travelSpeed = 3, targetTime = 0.5f, stopTime = 2 };
    }

    public static Level Build()
    {
        // Each test builds its own level in one process, so the earlier build's components must
        // go, or its boxes and player would still collide.
        Engine.NewScene();
        var level = new Level();
        // The floor has no Wall, so the player's defaultWallBehaviour rules it; the pit is all around.
        Box("Floor", new Vector3(0, -0.5f, 12.5f), new Vector3(10, 1, 35));
        // The wall spans x 1.5 to 2.5, y 0 to 6 and z 6 to 22, beside the floor's x -5 to 5 and z
        // -5 to 30, whose top is at y 0.
        level.Wall = Box("Wall", new Vector3(2, 3, 14), new Vector3(1, 6, 16));
        level.Wall.AddComponent<Wall>().data = new WallData { canRun = true };

        // A trigger over z 23 to 25 and y 0 to 2: nothing is pushed out of it, and it only gets
        // OnTriggerEnter.
        level.Checkpoint = Box("Checkpoint", new Vector3(0, 1, 24), new Vector3(3, 2, 2));
        level.Checkpoint.GetComponent<BoxCollider>().isTrigger = true;
        var checkpoint = level.Checkpoint.AddComponent<Checkpoint>();
        checkpoint.Active = new Color(0, 1, 0);
        checkpoint.Inactive = new Color(1, 0, 0);
        checkpoint.platformMaterial = new Material();
        checkpoint.glowMaterial = new Material();
        (checkpoint.Platform = new GameObject("Platform")).AddComponent<MeshRenderer>();
        (checkpoint.GlowObject = new GameObject("Glow")).AddComponent<MeshRenderer>();
        (checkpoint.ParticlesVFX = new GameObject("Particles")).AddComponent<VisualEffect>();

        // The top is at y 0, level with the floor, and the lift starts at z 30, where the floor
        // ends.
        level.Lift = Box("Lift", new Vector3(0, -0.25f, 31.5f), new Vector3(3, 0.5f, 3));
        // Kinematic: no gravity, and zero velocity unless it is moved through MovePosition.
        level.Lift.AddComponent<Rigidbody>().isKinematic = true;
        var platform = level.Lift.AddComponent<MovingPlatform>();
        platform.platform = level.Lift;
        platform.stops = new List<Stop> { LiftStop(-0.25f), LiftStop(3.75f) };

        level.Player = new GameObject("Player");
        // The default capsule height of 2 puts the feet at y 0.5, half a metre above the floor.
        level.Player.transform.position = new Vector3(0, 1.5f, 0);
        level.Player.AddComponent<Rigidbody>();
        level.Player.AddComponent<CapsuleCollider>();
        var movement = level.Player.AddComponent<MovmentController>();
        movement.defaultWallBehaviour = new WallData { canStand = true };
        movement.MovmentConfig = new MovmentConfig
        {
            LookSensitivity = 2, SprintSpeed = 10, WalkSpeed = 6, Acceleration = 20, AirborneAcceleration = 5,
            GroundedDrag = 5, AirDrag = 0.5f, SliddingDrag = 1, JumpPower = 7, WallJumpPower = 10,
            JumpCooldown = 0.2f, JumpPitty = 0.3f, AirJumps = 2, WallGrip = 0.8f, FlatThreshold = 0.7f,
            SlidingHeight = 1.2f, StandingHeight = 2, AirborneHeight = 1.6f, ViewRollSpeed = 60, CrouchSpeed = 5,
        };
        // Unity's loader fills the private [SerializeField] inputs; so does this.
        foreach (var (field, action) in new[] { ("Movement", level.Move), ("Look", level.Look), ("Jump", level.Jump), ("GrabSlide", level.GrabSlide) })
            typeof(MovmentController).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic)
                .SetValue(movement, InputActionReference.Create(action));
        level.Player.AddComponent<PlayerController>().SpawnPoint = level.Player.transform.position;
        level.Camera = new GameObject("Camera");
        level.Camera.AddComponent<Camera>();
        level.Camera.transform.parent = level.Player.transform;
        level.Camera.transform.localPosition = new Vector3(0, 0.5f, 0);

        level.Effects = new GameObject("PostProcessing");
        var volume = level.Effects.AddComponent<Volume>();
        volume.profile = new VolumeProfile();
        volume.profile.Add<FilmGrain>();
        volume.profile.Add<LensDistortion>();
        level.Effects.AddComponent<AnimationController>().PostProcessingVolume = volume;
        return level;
    }
}
