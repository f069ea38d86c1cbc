/*
 * Drives the example's Scene with the command lines the host reads and checks the player's
 * velocity, run direction, facing, animator parameters, visibility and counts of cloned objects.
 * Each test runs groups of commands and asserts on the state left after the last frame of each
 * group.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// Each test builds the player through the example's scene and drives it as the host does.
public class PlayerTests
{
    /// <summary>
    /// xUnit makes a new instance for each test, so each test calls Build, whose engine reset
    /// clears the objects a previous test left.
    /// </summary>
    readonly Scene scene = Scene.Build();

    Vector2 Velocity => scene.rb.velocity;
    int Run => scene.player.runDirection;

    void Do(params string[] commands)
    {
        foreach (string command in commands)
        {
            // A mistyped command fails the test here instead of silently doing nothing.
            Assert.DoesNotContain("unknown", scene.Run(command));
        }
    }

    [Fact]
    public void RunningTurnsAndStopsAtATouchedWall()
    {
        Do("hold D", "wait 1");
        Assert.Equal(5f, Velocity.x);
        Assert.Equal(1f, scene.animator.GetFloat("Speed"));
        Do("release D", "hold A");
        Assert.Equal(-5f, Velocity.x);
        Assert.Equal(-1f, scene.body.transform.localScale.x);
        Assert.Equal(-1f, scene.headBubble.transform.localScale.x);
        Do("hold D");
        Assert.Equal(0, Run);
        // Both keys are released first, so the next D is a fresh press made after the right wall
        // is touched.
        Do("release A", "release D", "wall-right enter", "hold D");
        Assert.Equal(0, Run);
        Assert.Equal(0f, Velocity.x);
    }

    [Fact]
    public void JumpingFromTheGroundAndOffAWall()
    {
        Do("hold Space");
        Assert.Equal(10f, Velocity.y);
        Assert.True(scene.animator.GetBool("isJumping"));
        Do("release Space", "hold S", "release S", "hold Space");
        Assert.Equal(-20f, Velocity.y);
        Do("release Space", "hold D", "wall-right enter", "hold Space");
        Assert.Equal(new Vector2(-5, 10), Velocity);
        Assert.Equal(-1, Run);
        Assert.False(scene.animator.GetBool("isOnWall"));
    }

    [Fact]
    public void StompDropsAndStopsRunning()
    {
        Do("hold D", "hold S");
        Assert.Equal(-20f, Velocity.y);
        Assert.Equal(0, Run);
        Do("wait 1");
        Assert.Equal(0f, Velocity.x);
    }

    [Fact]
    public void ContactsGroundTheWallAndTheSlide()
    {
        // After entering and then leaving the ground, the jump is expected to add no upward speed
        // while isJumping stays set.
        Do("ground enter", "ground exit", "hold Space");
        Assert.Equal(0f, Velocity.y);
        Assert.True(scene.animator.GetBool("isJumping"));
        Do("release Space", "ground enter");
        Assert.False(scene.animator.GetBool("isJumping"));
        Do("hold Space");
        Assert.Equal(10f, Velocity.y);
        Do("release Space", "wall-left stay");
        Assert.True(scene.animator.GetBool("isOnWall"));
        Do("hold S", "release S");
        Assert.Equal(-2f, Velocity.y);
        Do("hold Space");
        Assert.Equal(5f, Velocity.x);
    }

    [Fact]
    public void SwipesByMouseAndTouch()
    {
        // A drag that is mostly sideways is expected to run, one mostly upward to jump as Space
        // does, and one mostly downward to drop at -20 and stop running as S does.
        Do("mouse 0 0 100 10");
        Assert.Equal(1, Run);
        Do("touch 100 0 0 10");
        Assert.Equal(-1, Run);
        Do("touch 0 0 10 100");
        Assert.Equal(10f, Velocity.y);
        Do("mouse 0 100 10 0");
        Assert.Equal(-20f, Velocity.y);
        Assert.Equal(0, Run);
    }

    [Fact]
    public void ThrowingProjectiles()
    {
        // Tapping A first turns the player left, so the throw is expected to go left; its x is
        // checked as a range, not as one value.
        Do("hold A", "release A", "wait 12", "hold I");
        GameObject projectile = Engine.Objects.Single(o => o.name == "Projectile(Clone)");
        Vector2 thrown = projectile.GetComponent<Rigidbody2D>().velocity;
        Assert.InRange(thrown.x, -17f, -13f);
        Assert.Equal(0f, thrown.y);
        Do("wait 10", "release I");
        Assert.Equal(1, scene.Count("Projectile(Clone)"));
        // 120 frames are two seconds, after which the clone is expected to be gone.
        Do("wait 120");
        Assert.Equal(0, scene.Count("Projectile(Clone)"));
        scene.player.projectilePrefabs = new GameObject[0];
        Do("hold I");
        Assert.Equal(0, scene.Count("Projectile(Clone)"));
    }

    [Fact]
    public void EnemyAndTrapKillAndRespawnAtTheStart()
    {
        foreach (string tag in new[] { "Enemy", "Trap" })
        {
            // After each death the body is expected back at the origin and shown within 30 frames,
            // and each death leaves one DeathBubbles clone.
            Do("hold D", "wait 5", "trigger " + tag, "release D", "hold A");
            Assert.Equal(0, Run);
            Assert.Contains("body=hidden bubble=hidden", scene.Status());
            Do("release A", "wait 30");
            Assert.Equal(new Vector3(0, 0, 0), scene.body.transform.position);
            Assert.Contains("body=shown bubble=shown", scene.Status());
        }
        Assert.Equal(2, scene.Count("DeathBubbles(Clone)"));
        // A tag other than Enemy or Trap is expected not to kill.
        Do("trigger Coin");
        Assert.Contains("body=shown", scene.Status());
        Assert.Equal(2, scene.Count("DeathBubbles(Clone)"));
    }
}
