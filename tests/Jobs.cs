/*
 * Drives the example Scene through Line, one text line of keys and mouse movement at a time, and
 * checks the state that the scene's scripts leave in the player, camera, gun, animator and target.
 * Each test builds a new Scene, which clears the static object list, and Started lets a test
 * change GunData before any Start runs. Time, Input, Cursor and the object list are static, so the
 * tests run one after another. An empty line runs one frame with nothing held; this releases the
 * keys, so the next press counts as GetKeyDown again.
 */
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// The engine's state is static, as Unity's is: one test at a time, each on a fresh scene.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// One test a job, through the scene that example/ builds and its frame loop.
public class Jobs
{
    /// <summary>
    /// The inspector runs after the constructor's GunData defaults (magSize 7, currentAmmo 7, a
    /// round chambered) and before Start, as Unity's inspector values would.
    /// </summary>
    static Scene Started(Action<GunData> inspector = null)
    {
        var scene = new Scene();
        inspector?.Invoke(scene.gunData);
        scene.Start();
        return scene;
    }

    /// <summary>
    /// Compares each axis on its own, so an angle read as 359.99 is not near 0; the stub's
    /// eulerAngles gives 0 for anything above 359.999.
    /// </summary>
    static void Near(Vector3 expected, Vector3 actual, float within = 0.01f) => Assert.True(Math.Abs(expected.x - actual.x) < within
        && Math.Abs(expected.y - actual.y) < within && Math.Abs(expected.z - actual.z) < within, $"expected {expected}, got {actual}");

    [Fact]
    public void Look()
    {
        var scene = Started();
        Assert.Equal((CursorLockMode.Locked, false), (Cursor.lockState, Cursor.visible));
        scene.Line("mx=36 my=-10"); // 2.5 degrees a unit across, 2 up and down
        // Yaw is 36 × 2.5 = 90. Pitch is −10 × 2 with its sign flipped, giving 20, which in the
        // stub's eulerAngles means looking down.
        Near(new Vector3(20, 90, 0), scene.cam.eulerAngles);
        Near(new Vector3(0, 90, 0), scene.orientation.eulerAngles);
        scene.Line("my=100");
        // my=100 would take the pitch to 20 − 200; 270 means −90, so the pitch is expected to stop
        // at straight up.
        Near(new Vector3(270, 90, 0), scene.cam.eulerAngles);
    }

    [Fact]
    public void Move()
    {
        var scene = Started();
        var player = scene.controller;
        scene.Line("mx=36");
        scene.Line("W *10");
        Assert.True(scene.playerBody.velocity.x > 1);
        // Facing +x after mx=36, W moves the player only along x; nothing pulls it down, so y
        // stays 1 and z stays 0.
        Near(new Vector3(scene.player.position.x, 1, 0), scene.player.position);
        Assert.Equal(player.groundDrag, scene.playerBody.drag);
        scene.Line("W LeftShift *10");
        Assert.InRange(player.moveSpeed, player.sprintSpeed - 0.5f, player.sprintSpeed);

        scene.player.position = new Vector3(10, 1, 10); // over the ramp, which rises ahead
        // mx=-36 undoes the earlier 90 degrees, so W walks along +z, up the ramp.
        scene.Line("mx=-36");
        scene.Line("W *10");
        Assert.True(scene.playerBody.velocity.y > 0.5f && scene.player.position.y > 1);

        // The GroundCheck is then 19 above the Ground's top, far from either ground box, so
        // airDrag is expected.
        scene.player.position = new Vector3(0, 20, 0);
        scene.Line("W LeftShift *10");
        Assert.Equal(player.airDrag, scene.playerBody.drag);
        Assert.InRange(player.moveSpeed, player.walkSpeed, player.walkSpeed + 0.5f);

        // One frame's push, with no drag to blur it: in the air it is airMultiplier of that on the ground.
        player.groundDrag = player.airDrag = 0;
        foreach (var (height, multiplier) in new[] { (20f, player.airMultiplier), (1f, 1f) })
        {
            scene.player.position = new Vector3(0, height, 0);
            scene.Line("W");
            var (before, speed) = (scene.playerBody.velocity.z, player.moveSpeed);
            scene.Line("W");
            // On the ground pass, z grows by moveSpeed × moveMultiplier × 1 × 0.02, which matches
            // the stub's Force mode of one fixedDeltaTime with mass 1.
            Assert.Equal(speed * player.moveMultiplier * multiplier * Scene.Step, scene.playerBody.velocity.z - before, 0.0001f);
        }
    }

    [Fact]
    public void Jump()
    {
        var scene = Started();
        scene.player.position = new Vector3(0, 20, 0);
        scene.Line("Space");
        Assert.Equal(0, scene.playerBody.velocity.y);
        scene.player.position = new Vector3(0, 1, 0);
        // Releases Space, so the next line's Space is a fresh GetKeyDown.
        scene.Line("");
        scene.Line("Space");
        // Simulate scales all of the velocity by drag, so exact equality expects the jump to land
        // after this frame's step.
        Assert.Equal(scene.controller.jumpForce, scene.playerBody.velocity.y);
    }

    [Fact]
    public void CameraHolderFollowsThePlayer()
    {
        var scene = Started();
        scene.Line("mx=36");
        scene.Line("W *20");
        Assert.True(scene.player.position.x > 1);
        Near(scene.cameraPos.position, scene.cameraHolder.position, 0.0001f);
    }

    [Fact]
    public void WeaponSway()
    {
        var scene = Started();
        scene.Line("mx=5");
        Assert.InRange(scene.weaponHolder.localRotation.eulerAngles.y, 1, 5);
        scene.Line("*100");
        // A sway left slightly negative would read near 360 and fail this check.
        Near(default, scene.weaponHolder.localRotation.eulerAngles);
    }

    [Fact]
    public void Shoot()
    {
        var scene = Started();
        scene.Line("Mouse0");
        Assert.Equal((50, "7 / 8"), (scene.targetScript.health, scene.ammoCounter.text));
        Assert.True(scene.targetBody.velocity.z > 0);
        scene.animator.ConsumeTrigger("Shooting"); // without the animation event there is no next shot
        // Releases Mouse0 so the next line presses it again.
        scene.Line("");
        scene.Line("Mouse0");
        Assert.Equal(50, scene.targetScript.health);
        // Stands in for the animation event that Frame sends when it consumes the Shooting
        // trigger.
        scene.gunScript.gameObject.SendMessage("enableShoot");
        scene.Line("");
        scene.Line("Mouse0");
        Assert.Empty(Object.FindObjectsOfType<Target>());

        // An empty magazine with a round still chambered, so one shot is expected to land.
        scene = Started(gun => gun.currentAmmo = 0);
        scene.Line("Mouse0");
        Assert.Equal((50, "0 / 8", false), (scene.targetScript.health, scene.ammoCounter.text, scene.gunData.bulletInChamber));
        scene.Line("");
        scene.Line("Mouse0"); // with the chamber empty
        Assert.Equal((50, false), (scene.targetScript.health, scene.bullet.enabled));
    }

    [Fact]
    public void Reload()
    {
        var scene = Started(gun => gun.currentAmmo = 0);
        scene.Line("E");
        Assert.True(scene.gunData.reloading && scene.animator.bools["Reloading"] && !scene.bullet.enabled);
        // Shooting, racking and an empty frame during the reload are expected to leave the target
        // at full health.
        foreach (var line in new[] { "Mouse0", "R", "" }) scene.Line(line);
        Assert.Equal((100, "1 / 8"), (scene.targetScript.health, scene.ammoCounter.text));
        // Each Z needs the empty line after it to release it before the next press.
        for (int i = 0; i < 9; i++)
        {
            scene.Line("Z");
            scene.Line("");
        }
        Assert.Equal((7, "8 / 8", true), (scene.gunData.currentAmmo, scene.ammoCounter.text, scene.bullet.enabled));
        scene.Line("E");
        Assert.False(scene.gunData.reloading || scene.animator.bools["Reloading"]);
        scene.Line("Mouse0");
        Assert.Equal(50, scene.targetScript.health);

        // A GunData saved mid-reload is expected to be reset by Start.
        scene = Started(gun => (gun.reloading, gun.currentAmmo) = (true, 3));
        Assert.Equal((false, 2), (scene.gunData.reloading, scene.gunData.currentAmmo));
    }

    [Fact]
    public void RackTheSlide()
    {
        // No round chambered, so the counter and the slide are tested from a full magazine.
        var scene = Started(gun => gun.bulletInChamber = false);
        Assert.Equal("7 / 8", scene.ammoCounter.text);
        scene.Line("R");
        Assert.Equal((6, true), (scene.gunData.currentAmmo, scene.animator.bools["Rack slide"]));
        scene.Line("");
        Assert.Equal((true, false, "7 / 8"), (scene.gunData.bulletInChamber, scene.animator.bools["Rack slide"], scene.ammoCounter.text));

        scene = Started(gun => (gun.currentAmmo, gun.bulletInChamber) = (0, false)); // an empty magazine
        scene.Line("R");
        scene.Line("");
        Assert.Equal((0, false), (scene.gunData.currentAmmo, scene.gunData.bulletInChamber));
    }

    [Fact]
    public void Aim()
    {
        var scene = Started();
        var rest = scene.gun.localPosition;
        scene.Line("Mouse1 *7"); // 0.12 s of lerpTime's 0.25 since the press
        Assert.True(scene.animator.bools["Sighting"]);
        Near(Vector3.Lerp(rest, scene.gunData.sightingPos, 0.12f / 0.25f), scene.gun.localPosition, 0.001f);
        scene.Line("Mouse1 *7");
        Near(scene.gunData.sightingPos, scene.gun.localPosition, 0.0001f);
        // 0.1 s released, shorter than lerpTime, so the gun is still on its way back when aiming
        // resumes.
        scene.Line("*5");
        scene.Line("Mouse1 *14"); // aiming again before the gun is back
        Near(scene.gunData.sightingPos, scene.gun.localPosition, 0.0001f);
        // 14 frames are 0.28 s, longer than the 0.25 s lerpTime, so the gun should be back at
        // rest.
        scene.Line("*14");
        Assert.False(scene.animator.bools["Sighting"]);
        Near(rest, scene.gun.localPosition, 0.0001f);
    }

    [Fact]
    public void WalkAnimation()
    {
        var scene = Started();
        // Each line is one frame; any movement key sets Walking, and an empty line clears it.
        foreach (var (line, walking) in new[] { ("W", true), ("W D", true), ("D", true), ("", false), ("S A", true), ("A", true), ("", false) })
        {
            scene.Line(line);
            Assert.Equal(walking, scene.animator.bools["Walking"]);
        }
    }
}
