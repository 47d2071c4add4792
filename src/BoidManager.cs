using UnityEngine;

/// <summary>
/// Owns all boids and their visuals; bsum is read only in Start, so changing it later leaves arrays
/// mismatched.
/// </summary>
public class BoidManager : MonoBehaviour
{
    GameObject[] boidobj;
    public SingleBoid[] boid;
    /// <summary>
    /// Sized bsum because there can never be more clusters than boids.
    /// </summary>
    GameObject[] cball; // to visualize cluster as biggest sphere covering the boid population
    private BoidClusterAnalysis ana;
    /// <summary>
    /// Triangular storage: pair (i, j) with j &gt; i sits at connection[i][j - i - 1], e.g. bsum 5
    /// gives rows of 4, 3, 2, 1, 0.
    /// </summary>
    GameObject[][] connection; // to display connection between each pair of boids
    
    public int flyspace = 100;
    /// <summary>
    /// Static so SingleBoid can read it directly without a manager reference.
    /// </summary>
    public static int flyheight = 200;
    public float vision_space = 60;
    public float neighbor_space = 10;
    /// <summary>
    /// Read by each SingleBoid in its own Start, so later edits do not reach existing boids.
    /// </summary>
    public static float velmax = 100;



    // Population parameter
    public int bsum = 5;

    // Weight
    public float c1 = 0.1f;
    /// <summary>
    /// Separation weight, applied per close neighbour scaled by inverse distance.
    /// </summary>
    public float c2 = 1f;
    /// <summary>
    /// Alignment blend factor: 0 keeps own velocity, 1 takes the neighbour average.
    /// </summary>
    public float c3 = 0.125f;

    // Flock behaviour rules
    public bool rule1 = false;
    public bool rule2 = false;
    public bool rule3 = false;

    // 2d or 3d mode
    public static bool mode2d = true;

    // Start is called before the first frame update
    void Start()
    {
        ana = GetComponent<BoidClusterAnalysis>();
        
        boidobj = new GameObject[bsum];
        boid = new SingleBoid[bsum];
        connection = new GameObject[bsum][];
        cball = new GameObject[bsum];
        for (int i = 0; i < bsum; i++)
        {
            boidobj[i] = Instantiate(Resources.Load("Boid")) as GameObject;
            boid[i] = boidobj[i].GetComponent<SingleBoid>();
            boid[i].setBorder(flyspace);
            
            cball[i] = Instantiate(Resources.Load("ClusterBall")) as GameObject;
            cball[i].SetActive(false);

            // Initialize connection boid matrix
            connection[i] = new GameObject[bsum - i - 1];
            for (int j = i + 1; j < bsum; j++)
            {
                connection[i][j - i - 1] = Instantiate(Resources.Load("Connection")) as GameObject;
                connection[i][j - i - 1].SetActive(false);
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Update flocking rules
        if (rule1)  applyRule1();
        // Rules run in order and each reads velocities already changed by the previous rule this
        // frame.
        if (rule2)  applyRule2();
        if (rule3)  applyRule3();

        // Re-applied every frame so inspector changes to flyspace take effect at once.
        updBorderSpace();
        showConnectivity();

        // Cluster analysis
        ana.SetBoid(this);

        // Analysis boid clustering giving minimum boids in a cluster
        // Cluster disappear if its boid population is less than minimum requirement so giving larger minimum value
        // will affect the total cluster count being counted
        ana.CountCluster(2);

        // Deactivate all the cluster ball
        for (int i = 0; i < bsum; i++)
        {
            // Clears balls left from last frame, since cluster count can shrink.
            cball[i].SetActive(false);
        }
        // Loop cluster ball to fit the clusters
        for (int i = 0; i < ana.group; i++)
        {
            // Position and size
            cball[i].transform.position = ana.cog[i];
            // Scale equals diameter, so the ClusterBall prefab is assumed to be a unit-diameter
            // sphere.
            float diameter = ana.rad[i] * 2;
            cball[i].transform.localScale = new Vector3(diameter, diameter, diameter);

            // Activate
            cball[i].SetActive(true);
        }

        //  Initialize to random boid position
        if (Input.GetKeyDown(KeyCode.I))
        {
            initBoidPositions();
        }

        // Change 2D and 3D mode by pressing key, affecting controling flight height limitation
        if (Input.GetKeyDown(KeyCode.Alpha2)) 
        {
            mode2d = true;
            Debug.Log("2d");
        }
        if (Input.GetKeyDown(KeyCode.Alpha3))
        {
            mode2d = false;
            Debug.Log("3d");
        }
    }

    // Rule 1 : Cohesion, to stay close to flock mates
    void applyRule1()
    {
        for (int i = 0; i < bsum; i++)
        {
            Vector3 pos = boid[i].pos;
            Vector3 vel = boid[i].vel;

            float N = 0; // total number of boids around
            Vector3 total_p = new Vector3(0, 0, 0); // total position of neighbors

            // Iterate all other boids, find targets to relate to
            for (int j = 0; j < bsum; j++)
            {
                Vector3 p = boid[j].pos;
                float dis = Vector3.Distance(pos, p); //distance with other boid

                // Register if other boid is in seeing range
                if (j != i && dis < vision_space)
                {
                    total_p = total_p + p;
                    N++;
                }
            }

            // Move according to location of other boids around
            if (N > 0)
            {
                // Pulls by c1 times the offset, e.g. c1 0.1 and a centre 20 units away adds 2 to
                // velocity.
                Vector3 gravity_center = total_p / N; //avg position of found boids
                
                // Compute the rule by matching ratio of different axis
                Vector3 rule = new Vector3();
                rule.x = c1 * (gravity_center.x - pos.x);
                rule.y = c1 * (gravity_center.y - pos.y);
                rule.z = c1 * (gravity_center.z - pos.z);

                // Affect vel by giving new parameter
                boid[i].setVelocity(vel + rule);
            }
        }
    }

    // Rule 2 : Separation, to avoid crowding flock mates
    void applyRule2()
    {
        for (int i = 0; i < bsum; i++)
        {
            Vector3 pos = boid[i].pos;
            for (int j = 0; j < bsum; j++)
            {
                Vector3 p = boid[j].pos;
                float dis = Vector3.Distance(pos, p); //distance with other boid

                // Register if other boid is too close; a boid at the same point (dis 0) gives no
                // direction to push along, so it is skipped
                if (j != i && dis > 0 && dis < neighbor_space)
                {
                    // Compute the rule by matching ratio of different axis
                    Vector3 rule = new Vector3();
                    // The divisions by dis normalise the direction, so the push has magnitude c2
                    // whatever the distance.
                    rule.x = c2 * (pos.x - p.x) / dis;
                    rule.y = c2 * (pos.y - p.y) / dis;
                    rule.z = c2 * (pos.z - p.z) / dis;

                    // Affect vel by giving new parameter
                    boid[i].setVelocity(boid[i].vel + rule);
                }
            }
        }
    }

    // Rule 3 : Alignment, to match the velocity between with flock mates
    void applyRule3()
    {
        for (int i = 0; i < bsum; i++)
        {
            Vector3 pos = boid[i].pos;
            Vector3 vel = boid[i].vel;

            float N = 0; // total number of neighbors
            Vector3 total_v = new Vector3(0, 0, 0); // total velocity of neighbors

            // Iterate all other boids, find targets to relate to
            for (int j = 0; j < bsum; j++)
            {
                Vector3 p = boid[j].pos;
                Vector3 v = boid[j].vel;
                float dis = Vector3.Distance(pos, p); // distance with other boid

                // Register if other boid velocity is in seeing range
                if (j != i && dis < vision_space)
                {
                    total_v = total_v + v;
                    N++;
                }
            }

            // Apply velocity of other boids around
            if (N > 0)
            {
                Vector3 avg_v = total_v / N; //avg velocity of found boids

                // Compute the rule by matching ratio of different axis
                Vector3 rule = new Vector3();
                // Replaces velocity with a blend, e.g. c3 0.125 keeps seven eighths of the own
                // velocity.
                rule.x = c3 * avg_v.x + (1 - c3) * vel.x;
                rule.y = c3 * avg_v.y + (1 - c3) * vel.y;
                rule.z = c3 * avg_v.z + (1 - c3) * vel.z;

                // Affect vel by giving new parameter
                boid[i].setVelocity(rule);
            }
        }
    }

    void updBorderSpace()
    {
        for (int i = 0; i < bsum; i++)
        {
            boid[i].setBorder(flyspace);
        }
    }

    void initBoidPositions()
    {
        for (int i = 0; i < bsum; i++)
        {
            boid[i].setRandomPosition();
        }
    }

    // Display connections between each pair of boids, cylinder is hidden if boids are far away from others
    void showConnectivity()
    {
        for (int i = 0; i < bsum; i++)
        {
            Vector3 pos1 = boid[i].pos;
            for (int j = i + 1; j < bsum; j++)
            {
                Vector3 pos2 = boid[j].pos;
                float dis = Vector3.Distance(pos1, pos2); // distance between boids

                // Display connection and position it in correct locations
                if (dis < vision_space)
                {
                    connection[i][j - i - 1].SetActive(true);
                    // Placed at the midpoint and aimed from pos1 to pos2 so the cylinder spans the
                    // pair.
                    connection[i][j - i - 1].transform.position = (pos1 + pos2) / 2;
                    connection[i][j - i - 1].transform.rotation = Quaternion.LookRotation(pos2 - pos1);
                    // Z scale is half the distance plus 10, extending the cylinder slightly past
                    // both boids.
                    connection[i][j - i - 1].transform.localScale = 
                        new Vector3(0.5f, 0.5f, dis / 2 + 10);
                }
                // Hide cylinder if boids are far
                else
                {
                    connection[i][j - i - 1].SetActive(false);
                }
            }
        }
    }
}
