using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerRespawn : MonoBehaviour
{
    private Vector3 startPosition;           // Starting position of the player
    public SpriteRenderer spriteRenderer;           // Reference to the player's sprite renderer
    public SpriteRenderer bubbleRenderer;           // Reference to the bubble's sprite renderer

    [Header("Collision Settings")]
    public string enemyTag = "Enemy";              // Tag for enemy objects
    public string trapTag = "Trap";                // Tag for trap objects

    [Header("Respawn Settings")]
    public float respawnDelay = 0.5f;              // Time delay before respawning
    private Rigidbody2D rb2d;                      // Rigidbody2D attached to the player
    private bool isDead;                           // Tracks if the player is currently dead

    public GameObject DeathBubblesPrefab;

    void Start()
    {
        // Save the player's initial position as the starting position
        startPosition = transform.position;

        // Find the SpriteRenderer component on this object or its children
        spriteRenderer = GetComponentInChildren<SpriteRenderer>();
        rb2d = GetComponent<Rigidbody2D>();
    }

    void Update()
    {
        if (isDead)
        {
            // This is forced every frame while dead so input cannot move the hidden player.
            GetComponent<Player>().runDirection = 0; // Stop horizontal movement
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        // Check if the player collided with an enemy or trap
        if (collision.CompareTag(enemyTag) || collision.CompareTag(trapTag))
        {
            // Every trigger entry starts its own coroutine, so overlapping hits each run a full
            // hide and respawn.
            StartCoroutine(RespawnPlayerAfterDelay());
        }
    }

    private IEnumerator RespawnPlayerAfterDelay()
    {
        // Make the player disappear (hide sprite)
        spriteRenderer.enabled = false;
        // Both the body and its bubble are hidden so nothing of the player shows during the delay.
        bubbleRenderer.enabled = false;
        isDead = true;

        // The death effect is spawned at the place of death before the player is moved back.
        Instantiate(DeathBubblesPrefab, transform.position, Quaternion.identity);

        // Wait for the respawn delay
        yield return new WaitForSeconds(respawnDelay);

        // Reset the player to the starting position, at rest
        transform.position = startPosition;
        rb2d.velocity = Vector2.zero;
        spriteRenderer.enabled = true;
        bubbleRenderer.enabled = true;
        isDead = false;

        Debug.Log("Player respawned at the starting position!");
    }
}
