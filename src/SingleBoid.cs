/*
 * Mirrors one boid's position and velocity from its Rigidbody and keeps them within a box around
 * the origin. Each Update copies the transform position and Rigidbody velocity into pos and vel,
 * reflects velocity at the walls, caps the speed and, in 2D mode, flattens the height. setBorder
 * must run before setRandomPosition, or the bounds are all zero and the boid lands at the origin.
 */
using UnityEngine;

public class SingleBoid : MonoBehaviour
{
    public Vector3 pos;
    public Vector3 vel; // velocity
    public float vision_space;
    public float neighbor_space;
    private Rigidbody rb;

    private float xmax, xmin;
    private float ymax, ymin;
    private float zmax, zmin;
    private float vmax;


    // Start is called before the first frame update
    void Start()
    {
        // The shared velocity cap is read only once here, so later changes to it do not reach an
        // existing boid.
        vmax = BoidManager.velmax;
        rb = GetComponent<Rigidbody>();
        setRandomPosition();
        setRandomVelocity();
    }

    // Update is called once per frame
    void Update()
    {
        // Set variable with actual position and vel everytime
        pos = transform.position;
        vel = rb.velocity;

        // Rebound only flips signs and keeps the speed, so LimitVelocity can run afterwards on the
        // reflected velocity.
        Rebound();
        LimitVelocity();
        ConstrainHeight();
    }

    // Two dimension mode constraint to zero height
    public void ConstrainHeight()
    {
        if (BoidManager.mode2d)
        {
            pos = new Vector3(pos.x, 0, pos.z);
            transform.position = pos;
        }
    }

    // Detect wall constraint and change velocity according to the wall normal
    void Rebound()
    {
        // x axis
        if (pos.x > xmax && vel.x > 0 ||
            pos.x < xmin && vel.x < 0)
        {
            // A flip happens only while moving outward: at pos.x 55 with xmax 50, vel.x 3 becomes
            // -3, and the next frame leaves it alone.
            rb.velocity = new Vector3(-vel.x, vel.y, vel.z);
            vel = rb.velocity;
        }
        // y axis
        if (pos.y > ymax && vel.y > 0 ||
            pos.y < ymin && vel.y < 0)
        {
            rb.velocity = new Vector3(vel.x, -vel.y, vel.z);
            vel = rb.velocity;
        }
        // z axis
        if (pos.z > zmax && vel.z > 0 ||
            pos.z < zmin && vel.z < 0)
        {
            rb.velocity = new Vector3(vel.x, vel.y, -vel.z);
            vel = rb.velocity;
        }
    }

    // Limit velocity within the range
    void LimitVelocity()
    {
        float v = Vector3.Magnitude(vel);
        if (v > vmax)
        {
            // This keeps the direction and scales the speed down to vmax, so a speed of 200 with
            // vmax 100 is halved.
            rb.velocity *= vmax / v;
        }
        vel = rb.velocity;
    }

    public void setRandomPosition()
    {
        float x = xmin + (xmax - xmin) * Random.value;
        float y = ymin + (ymax - ymin) * Random.value;
        float z = zmin + (zmax - zmin) * Random.value;
        transform.position = new Vector3(x, y, z);
        pos = transform.position;
    }

    public void setBorder(float flyspace)
    {
        // For a flyspace of 100, x and z run from -50 to 50, and y runs from 0 to flyheight.
        xmax = 0.5f * flyspace;
        xmin = -0.5f * flyspace;
        ymin = 0;
        ymax = BoidManager.flyheight;
        zmax = 0.5f * flyspace;
        zmin = -0.5f * flyspace;
    }

    private void setRandomVelocity()
    {
        // Each component is drawn from -vmax to vmax, so the speed can reach about 1.73 vmax until
        // LimitVelocity clips it.
        float vx = -vmax + 2 * vmax * Random.value;
        float vy = -vmax + 2 * vmax * Random.value;
        float vz = -vmax + 2 * vmax * Random.value;
        rb.velocity = new Vector3(vx, vy, vz);
        vel = rb.velocity;
    }

    public void setVelocity(Vector3 v)
    {
        rb.velocity = v;
        vel = rb.velocity;
    }

    public void SetVisionSpace(float space)
    {
        vision_space = space;
    }

    public void SetNeighborSpace(float space)
    {
        neighbor_space = space;
    }
}
