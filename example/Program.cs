// The host's part, which Unity plays in the game: builds the player's objects as its scene
// would, then runs frames for one command a line, feeding input, contacts and triggers.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Holds the player's object and its parts so Run can feed commands to them and Status can read
/// them back; only Build fills these fields.
/// </summary>
public class Scene
{
    public GameObject body;
    public GameObject headBubble;
    public Player player;
    public Rigidbody2D rb;
    public Animator animator;
    /// <summary>
    /// Holds one collider object per tag, made on first use and reused after, so repeating a
    /// contact or trigger command never adds objects; the key is both the object's name and its
    /// tag, such as ground or Coin.
    /// </summary>
    Dictionary<string, Collider2D> colliders = new Dictionary<string, Collider2D>();

    public static Scene Build()
    {
        // Runs first because every new GameObject registers itself with the engine; without the
        // reset, a second Build would leave the last scene's objects running.
        Engine.Reset();
        Scene scene = new Scene();
        scene.body = new GameObject("Player");
        scene.rb = scene.body.AddComponent<Rigidbody2D>();
        scene.body.AddComponent<Collider2D>();
        scene.animator = scene.body.AddComponent<Animator>();
        scene.body.AddComponent<SpriteRenderer>();
        scene.player = scene.body.AddComponent<Player>();
        PlayerRespawn respawn = scene.body.AddComponent<PlayerRespawn>();
        scene.headBubble = new GameObject("HeadBubble");
        // Parenting makes the bubble's components reachable through GetComponentInChildren on the
        // body.
        scene.headBubble.transform.SetParent(scene.body.transform);
        scene.player.HeadBubble = scene.headBubble;
        respawn.bubbleRenderer = scene.headBubble.AddComponent<SpriteRenderer>();
        scene.player.playerAnimator = scene.animator;
        // The templates are live objects named Projectile and DeathBubbles; Count looks for the
        // (Clone) names, so only copies are counted.
        GameObject projectile = new GameObject("Projectile");
        projectile.AddComponent<Rigidbody2D>();
        scene.player.projectilePrefabs = new[] { projectile };
        respawn.DeathBubblesPrefab = new GameObject("DeathBubbles");
        scene.Collider("Enemy");
        scene.Collider("Trap");
        return scene;
    }

    Collider2D Collider(string tag)
    {
        if (!colliders.ContainsKey(tag))
        {
            GameObject tagged = new GameObject(tag);
            tagged.tag = tag;
            colliders[tag] = tagged.AddComponent<Collider2D>();
        }
        return colliders[tag];
    }

    // Runs one command, a frame for each of its steps, and returns the status line.
    public string Run(string command)
    {
        Action[] steps;
        // Any parse error is caught here before a step runs, such as an empty line, a missing
        // argument, an unknown key name or a bad number, so a bad line changes nothing and is
        // echoed back.
        try
        {
            steps = Steps(command.Split(' ', StringSplitOptions.RemoveEmptyEntries));
        }
        catch (Exception)
        {
            return "unknown command: " + command;
        }
        // Each step gets one frame: mouse and touch press in one frame and let go in the next, and
        // wait 30 runs half a second at 60 frames a second.
        foreach (Action step in steps)
        {
            step();
            Engine.Frame();
        }
        return Status();
    }

    Action[] Steps(string[] words)
    {
        switch (words[0])
        {
            case "hold":
            case "release":
                // Key names must match KeyCode exactly, so hold D works and hold d is unknown.
                KeyCode key = Enum.GetValues<KeyCode>().First(k => k.ToString() == words[1]);
                return new Action[] { () => Input.SetKey(key, words[0] == "hold") };
            case "mouse":
                // Words 1 and 2 give the press point and words 3 and 4 the release point: mouse 0
                // 0 100 10 drags 100 right and 10 up.
                return new Action[] { () => Input.SetMouseButton(true, Point(words, 1)), () => Input.SetMouseButton(false, Point(words, 3)) };
            case "touch":
                Touch began = new Touch { phase = TouchPhase.Began, position = Point(words, 1) };
                Touch ended = new Touch { phase = TouchPhase.Ended, position = Point(words, 3) };
                return new Action[] { () => Input.SetTouches(began), () => Input.SetTouches(ended) };
            case "ground":
            case "wall-left":
            case "wall-right":
                // The normal points away from the surface; leaving it reports no contacts.
                Vector2 normal = words[0] == "ground" ? Vector2.up : words[0] == "wall-left" ? Vector2.right : Vector2.left;
                // The phase word must be lower case: stay gives OnCollisionStay2D, while Stay
                // matches nothing.
                string phase = new[] { "Enter", "Stay", "Exit" }.First(p => p.ToLower() == words[1]);
                Collider2D surface = Collider(words[0]);
                Collision2D collision = phase == "Exit" ? new Collision2D(surface) : new Collision2D(surface, new ContactPoint2D(normal));
                return new Action[] { () => body.SendMessage("OnCollision" + phase + "2D", collision) };
            case "trigger":
                Collider2D other = Collider(words[1]);
                return new Action[] { () => body.SendMessage("OnTriggerEnter2D", other) };
            case "wait":
                // wait n gives n empty frames; wait 0 returns the status at once, and a negative n
                // throws and counts as unknown.
                return Enumerable.Repeat<Action>(() => { }, int.Parse(words[1])).ToArray();
        }
        throw new ArgumentException(words[0]);
    }

    static Vector3 Point(string[] words, int at)
    {
        return new Vector3(float.Parse(words[at]), float.Parse(words[at + 1]), 0);
    }

    /// <summary>
    /// Counts live objects by exact name; destroyed ones drop out of Engine.Objects once they are
    /// due.
    /// </summary>
    public int Count(string name)
    {
        return Engine.Objects.Count(o => o.name == name);
    }

    string Shown(GameObject obj)
    {
        return obj.GetComponent<SpriteRenderer>().enabled ? "shown" : "hidden";
    }

    public string Status()
    {
        Vector3 p = body.transform.position;
        // Time and vectors print to two decimals; facing and head print the x scale as is, such as
        // -1 once turned left. After three frames t is 3/60, printed as 0.05.
        return $"t={Time.time:F2} pos=({p.x:F2}, {p.y:F2}) vel=({rb.velocity.x:F2}, {rb.velocity.y:F2}) run={player.runDirection}"
            + $" facing={body.transform.localScale.x} head={headBubble.transform.localScale.x} Speed={animator.GetFloat("Speed")}"
            + $" isJumping={animator.GetBool("isJumping")} isOnWall={animator.GetBool("isOnWall")} body={Shown(body)}"
            + $" bubble={Shown(headBubble)} projectiles={Count("Projectile(Clone)")} deathBubbles={Count("DeathBubbles(Clone)")}";
    }

    static void Main()
    {
        Scene scene = Build();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // Prints one status line per input line until the input ends.
            Console.WriteLine(scene.Run(line));
        }
    }
}
