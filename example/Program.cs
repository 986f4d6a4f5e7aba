// The start, doing the part of Unity's editor and engine and no more: it builds in code the scene that the editor would
// hold, runs Unity's frame loop, and takes the player's input from standard input, a line a frame (see README.md).
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

// The constructor empties the static object list and builds every object; Start then sends Start
// to each component before any frame runs.
var scene = new Scene();
scene.Start();
// Printed once, after each component's Start has run, so it shows what those Start methods left in
// the static Cursor.
Console.WriteLine($"cursor: {Cursor.lockState}, visible: {Cursor.visible}");
// Reads until standard input ends; a line with an unknown word runs no frame and prints no state.
for (string line; (line = Console.ReadLine()) != null;)
    if (scene.Line(line)) Console.WriteLine(scene.State());

/// <summary>
/// Holds the built objects in readonly fields so the host and the tests can read them. Frame and
/// Line run the frames. Only one Scene is live at a time, because each constructor clears the
/// static object list.
/// </summary>
public class Scene
{
    /// <summary>
    /// Used as Time.deltaTime, Time.fixedDeltaTime and the physics step alike, so each frame is one
    /// FixedUpdate, one Simulate and one Update of 0.02 s; 50 frames make a second.
    /// </summary>
    public const float Step = 0.02f;
    /// <summary>
    /// Ground and Ramp are on this layer, and groundLayer gets the mask 1 &lt;&lt; 8 = 256, so
    /// CheckSphere with it sees only those two boxes and not the Target.
    /// </summary>
    const int GroundLayer = 8;

    public readonly GunData gunData = ScriptableObject.CreateInstance<GunData>();
    public readonly Transform player, orientation, cameraPos, cameraHolder, cam, weaponHolder, gun;
    public readonly Rigidbody playerBody, targetBody;
    public readonly playerController controller;
    public readonly gunScript gunScript;
    public readonly Animator animator;
    public readonly MeshRenderer bullet;
    public readonly Text ammoCounter;
    public readonly Target targetScript;

    // A fresh scene: the engine's state is static, as Unity's is.
    public Scene()
    {
        // Clears what an earlier Scene left; the array is taken before Destroy removes each
        // GameObject, so the loop never walks a list it is changing.
        foreach (var transform in Object.FindObjectsOfType<Transform>()) Object.Destroy(transform.gameObject);
        // Leaves no key held, so in this scene's first frame every key given counts as newly
        // pressed, whatever the last scene held.
        Input.SetFrame([], 0, 0);
        (Time.time, Time.deltaTime, Time.fixedDeltaTime) = (0, Step, Step);

        (gunData.magSize, gunData.currentAmmo, gunData.bulletInChamber) = (7, 7, true);
        (gunData.maxDistance, gunData.impactForce) = (100, 50);
        (gunData.sightingPos, gunData.sightingRot) = (new Vector3(0, -0.12f, 0.3f), Quaternion.identity);

        // At y 1, the GroundCheck one unit below lands at y 0, which is the top face of the Ground
        // box, at distance 0 from it.
        player = Make("Player", null, new Vector3(0, 1, 0));
        playerBody = player.gameObject.AddComponent<Rigidbody>();
        controller = player.gameObject.AddComponent<playerController>();
        orientation = Make("Orientation", null, default); // not under Player: playerController turns both
        cameraPos = Make("CameraPos", player, new Vector3(0, 0.6f, 0));
        // Placed at CameraPos's world point (0, 1.6, 0) but parented to nothing, so it moves only
        // when a script moves it.
        cameraHolder = Make("CameraHolder", null, cameraPos.position);
        cameraHolder.gameObject.AddComponent<CameraHolder>().camPos = cameraPos;
        cam = Make("Camera", cameraHolder, default);
        (controller.rb, controller.orientation, controller.cam) = (playerBody, orientation, cam);
        controller.groundCheck = Make("GroundCheck", player, new Vector3(0, -1, 0));
        // Cast to LayerMask because that is the field's type, and FieldInfo.SetValue applies no
        // user-defined conversion from int.
        Set(controller, "groundLayer", (LayerMask)(1 << GroundLayer));

        weaponHolder = Make("WeaponHolder", cam, default);
        var sway = weaponHolder.gameObject.AddComponent<weaponSway>();
        (sway.swaySmooth, sway.swayMultiplier) = (8, 2);

        // This local position is the gun's resting point, which the Aim test reads before aiming.
        gun = Make("Gun", weaponHolder, new Vector3(0.3f, -0.3f, 0.5f));
        gunScript = gun.gameObject.AddComponent<gunScript>();
        animator = gun.gameObject.AddComponent<Animator>();
        var sights = gun.gameObject.AddComponent<Sights>();
        Set(sights, "gunData", gunData);
        bullet = Make("Bullet", gun, new Vector3(0, 0.05f, 0)).gameObject.AddComponent<MeshRenderer>();
        var ui = Make("Canvas", null, default).gameObject.AddComponent<UI>();
        Set(ui, "gunData", gunData);
        ammoCounter = ui.AmmoCounter = Make("AmmoCounter", ui.transform, default).gameObject.AddComponent<Text>();
        Set(gunScript, "gunData", gunData);
        Set(gunScript, "gunAnimator", animator);
        (gunScript.barrelRaycast, gunScript.UIScript, gunScript.sightScript, gunScript.mrBullet) =
            (Make("Barrel", gun, new Vector3(0, 0.05f, 0.2f)), ui, sights, bullet);

        // A 100 × 1 × 100 box centred at y −0.5, so its top is at y 0 and it spans −50 to 50 on x
        // and z.
        Box(Make("Ground", null, new Vector3(0, -0.5f, 0)), new Vector3(100, 1, 100)).gameObject.layer = GroundLayer;
        var ramp = Make("Ramp", null, new Vector3(10, 0, 10));
        // Euler(−20, 0, 0) tilts the box's +z end upward; that end, 5 from the centre, rises about
        // 5 × sin 20° ≈ 1.7.
        ramp.localRotation = Quaternion.Euler(-20, 0, 0);
        Box(ramp, new Vector3(4, 0.2f, 10)).gameObject.layer = GroundLayer;
        // The box spans x −1 to 1, y 0.5 to 2.5 and z 9.5 to 10.5, straight ahead along +z. It is
        // off GroundLayer, and its Rigidbody has no drag, so a push keeps it sliding.
        var target = Make("Target", null, new Vector3(0, 1.5f, 10));
        Box(target, new Vector3(2, 2, 1));
        targetScript = target.gameObject.AddComponent<Target>();
        targetBody = target.gameObject.AddComponent<Rigidbody>();
    }

    static Transform Make(string name, Transform parent, Vector3 localPosition)
    {
        var transform = new GameObject(name).transform;
        (transform.parent, transform.localPosition) = (parent, localPosition);
        return transform;
    }

    static BoxCollider Box(Transform transform, Vector3 size)
    {
        var box = transform.gameObject.AddComponent<BoxCollider>();
        box.size = size;
        return box;
    }

    // A [SerializeField] private field, set as Unity's loader sets it.
    static void Set(object script, string field, object value) =>
        script.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(script, value);

    /// <summary>
    /// Reaches each GameObject through its Transform, in the order the objects were made, and calls
    /// the method on each component that has it; objects made during the send get no call.
    /// </summary>
    static void Send(string message)
    {
        foreach (var transform in Object.FindObjectsOfType<Transform>()) transform.gameObject.SendMessage(message);
    }

    public void Start() => Send("Start");

    /// <summary>
    /// Input is set before FixedUpdate and Update so both see the same keys. Simulate follows
    /// FixedUpdate, so forces added there move the bodies in this frame, and Update then reads the
    /// moved positions.
    /// </summary>
    public void Frame(IEnumerable<KeyCode> keys, float mouseX, float mouseY)
    {
        // The Shooting clip ends with an event that calls enableShoot: it has played by the frame after its trigger.
        if (animator.ConsumeTrigger("Shooting")) gunScript.gameObject.SendMessage("enableShoot");
        Time.time += Step;
        Input.SetFrame(keys, mouseX, mouseY);
        Send("FixedUpdate");
        Physics.Simulate(Step);
        Send("Update");
    }

    // Runs one line of input; a word it does not know is reported and the line skipped.
    public bool Line(string line)
    {
        // For "W LeftShift mx=5 *10", the loop gathers two keys and a mouse movement of 5, then
        // runs ten frames, each with those same inputs.
        var keys = new List<KeyCode>();
        float mouseX = 0, mouseY = 0;
        int frames = 1;
        foreach (var word in line.Split(' ', StringSplitOptions.RemoveEmptyEntries))
        {
            // Checked against the exact names first, because Enum.Parse alone would also accept a
            // number such as "3"; "w" is not a key here.
            if (Enum.GetNames<KeyCode>().Contains(word)) keys.Add(Enum.Parse<KeyCode>(word));
            else if (!(word.StartsWith("mx=") && float.TryParse(word[3..], out mouseX)
                || word.StartsWith("my=") && float.TryParse(word[3..], out mouseY)
                || word.StartsWith('*') && int.TryParse(word[1..], out frames) && frames > 0))
            {
                Console.Error.WriteLine($"unknown word '{word}': line skipped");
                return false;
            }
        }
        for (int i = 0; i < frames; i++) Frame(keys, mouseX, mouseY);
        return true;
    }

    /// <summary>
    /// The target reads as destroyed once no Target component is left in the object list, because
    /// targetScript still holds the removed one.
    /// </summary>
    public string State() => $"t={Time.time:F2} player={player.position} velocity={playerBody.velocity}"
        + $" drag={playerBody.drag} camera={cam.eulerAngles} ammo={ammoCounter.text}"
        + $" target={(Object.FindObjectsOfType<Target>().Any() ? targetScript.health : "destroyed")}"
        + $" bullet={(bullet.enabled ? "shown" : "hidden")} animator=[{string.Join(", ", animator.bools.Where(b => b.Value).Select(b => b.Key))}]"
        + $" gun={gun.localPosition} sway={weaponHolder.localRotation.eulerAngles}";
}
