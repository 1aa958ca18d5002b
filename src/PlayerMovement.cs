/*
 * Moves the local player's transform by hand instead of with a rigidbody. Each frame it reads
 * input, accelerates, applies capped gravity, handles buffered and late jumps, moves by velocity,
 * and then pushes the body back out of walls, floor and ceiling with raycasts. grounded is set in
 * the collision pass, so movement and jumping in a frame use the previous frame's result. velocity
 * is public and also receives rocket knockback from Rocket.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class PlayerMovement : Mirror.NetworkBehaviour
{
    [SerializeField]
    private Camera cam;

    public static PlayerMovement inst;

    [Header("Speed")]
    [SerializeField] private float speed;
    [SerializeField] private Vector2 input;
    public Vector3 velocity;
    public float speedMagnitude;

    [Header("Acceleration")]

    public float accel = 1;
    public float decel = 1;
    public float airAccel = 1;

    [Header("Gravity")]

    public float fallRate;
    public float maxFall;

    [Header("Jump")]

    public float jumpPower;
    public float LoonTime;
    float loonTimer;
    public float JumpTime;
    float jumpTimer;

    [Header("Collisions")]
    public float radius;
    public int numPoints;
    public float height;
    public float yHeightShift;
    public int numDivisions;

    [Header("Conditions")]
    [SerializeField] private bool grounded;

    async void Start()
    {

        await System.Threading.Tasks.Task.Delay(100);
        //if they don't have authority, then mirror kills it off because we already have a character
        if (!hasAuthority)
        {
            Destroy(this);
        }
        else
        {
            inst = this;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (!hasAuthority || GameState.GamePaused || PlayerDeath.dead)
            return;
        // Horizontal speed only: the vertical part is subtracted before taking the length.
        speedMagnitude = (velocity - new Vector3(0, velocity.y, 0)).magnitude;
        GetInput();
        MovementLogic();
        Gravity();
        HandleJump();

        //ALWAYS HAPPENS LAST
        ApplyVelocity();
        HandleCollisions();
    }

    void GetInput()
    {
        input = new Vector2(Input.GetAxis("Horizontal"), Input.GetAxis("Vertical"));
    }

    void MovementLogic()
    {
        Vector3 forwardXZ = Vector3.ProjectOnPlane(cam.transform.forward, Vector3.up);
        Vector3 rightXZ = Vector3.ProjectOnPlane(cam.transform.right, Vector3.up);

        Vector3 wishDir = (forwardXZ * input.y + rightXZ * input.x).normalized;
        // Input adds speed every frame, in the air too; with no input wishDir normalizes to zero
        // and adds nothing.
        velocity += wishDir * accel * speed * Time.deltaTime;

        if (grounded == true)
        {
            // On the ground the horizontal velocity eases toward the target while y is kept; with
            // decel 10 at 60 fps about 17% of the gap closes per frame, so releasing input brings
            // the player to a stop.
            velocity = Vector3.Lerp(velocity, wishDir * speed + new Vector3(0, velocity.y, 0), decel * Time.deltaTime);
        }
    }

    void Gravity()
    {
        // A speed already past the cap, for example from a rocket push, is left as it is instead
        // of being clamped back.
        if (velocity.y < -maxFall)
            return;
        velocity.y -= fallRate * Time.deltaTime;
        velocity.y = Mathf.Max(velocity.y, -maxFall);
    }       

    void ApplyVelocity()
    {
        transform.position += velocity * Time.deltaTime;

    }

    void HandleCollisions()
    {
        funnyGizmos.Clear();

        // With numPoints 8 the rays are 45 degrees apart; with height 2 and numDivisions 4 the
        // rings sit at yHeightShift and then 0.5, 1.0 and 1.5 below it.
        float angleIncrease = 360f / numPoints;

        float rayHeight = yHeightShift;
        for (int j = 0; j < numDivisions; j++)
        {
            float checkDirection = 0;
            for (int i = 0; i < numPoints; i++)
            {
                Vector3 direction = new Vector3(Mathf.Cos((checkDirection - transform.localEulerAngles.y + 90) * Mathf.Deg2Rad), 0, Mathf.Sin((checkDirection - transform.localEulerAngles.y + 90) * Mathf.Deg2Rad));
                CollisionRay(direction, rayHeight);
                checkDirection += angleIncrease;
            }
            rayHeight -= height / numDivisions;
        }



        // Five short downward rays from the centre and the four footprint corners each reach half
        // the body's height; the first hit found is used to set the body's bottom exactly on the
        // ground and stop vertical motion.
        if (Physics.Raycast(transform.position, Vector3.down, out RaycastHit groundHit, transform.localScale.y / 2) ||
            Physics.Raycast(transform.position + new Vector3(-transform.localScale.x / 2, 0, -transform.localScale.z / 2), Vector3.down, out groundHit, transform.localScale.y / 2) ||
            Physics.Raycast(transform.position + new Vector3(transform.localScale.x / 2, 0, -transform.localScale.z / 2), Vector3.down, out groundHit, transform.localScale.y / 2) ||
            Physics.Raycast(transform.position + new Vector3(-transform.localScale.x / 2, 0, transform.localScale.z / 2), Vector3.down, out groundHit, transform.localScale.y / 2) ||
            Physics.Raycast(transform.position + new Vector3(transform.localScale.x / 2, 0, transform.localScale.z / 2), Vector3.down, out groundHit, transform.localScale.y / 2))
        {
            grounded = true;
            velocity.y = 0;
            Vector3 newLocation = transform.position;
            newLocation.y = groundHit.point.y + transform.localScale.y / 2;
            transform.position = newLocation;
        }
        else
        {
            grounded = false;
        }

        // A single upward ray does the same for ceilings, placing the top just under the hit and
        // cancelling upward speed.
        if (Physics.Raycast(transform.position, Vector3.up, out RaycastHit ceilingHit, transform.localScale.y / 2))
        {
            velocity.y = 0;
            Vector3 newLocation = transform.position;
            newLocation.y = ceilingHit.point.y - transform.localScale.y / 2;
            transform.position = newLocation;
        }

    }

    List<Ray> funnyGizmos = new List<Ray>();
    void CollisionRay(Vector3 direction, float height)
    {
        Vector3 heightPosition = transform.position;
        heightPosition.y += height;
        funnyGizmos.Add(new Ray(heightPosition, direction));


        // A hit closer than radius moves the body so the hit point is exactly radius away along
        // the ray, with height unchanged; triggers and the player's own collider are ignored.
        if (Physics.Raycast(heightPosition, direction, out RaycastHit hit, radius))
        {
            if (hit.collider.isTrigger || hit.collider.gameObject == this.gameObject)
                return;

            Vector3 newPosition = hit.point + -direction * radius;
            newPosition.y = transform.position.y;
            transform.position = newPosition;
        }
    }

    void HandleJump()
    {
        // Both timers count down every frame and matter only while above zero.
        loonTimer -= Time.deltaTime;
        jumpTimer -= Time.deltaTime;

        if (grounded)
        {
            // A press stored in jumpTimer while airborne fires on landing: with JumpTime 0.2,
            // pressing 0.1 s before touching down leaves about 0.1 s, so the landing frame jumps.
            if (jumpTimer > 0)
            {
                JUMP();
            }
            else
            {
                // Refilled every grounded frame, so after walking off a ledge the player still has
                // LoonTime seconds to jump in the air.
                loonTimer = LoonTime;
            }
        }

        if (Input.GetButtonDown("Jump"))
        {
            if (!grounded)
            {
                if (loonTimer > 0)
                {
                    JUMP();
                }
                else
                {
                    jumpTimer = JumpTime;

                }
            }
            else
            {
                JUMP();
            }

        }
    }

    /// <summary>
    /// Zeroing both timers stops one press from also firing a buffered or late jump afterward.
    /// </summary>
    void JUMP()
    {

        velocity.y = jumpPower;
        loonTimer = 0;
        jumpTimer = 0;
    }

    private void OnDrawGizmos()
    {
        if (funnyGizmos.Count == 0)
            return;

        foreach (Ray rayGizmo in funnyGizmos)
        {
            Gizmos.DrawLine(rayGizmo.origin, rayGizmo.origin + rayGizmo.direction * radius);
        }
        // Clearing here means the lines show only rays gathered since the last draw.
        funnyGizmos.Clear();
    }
}
