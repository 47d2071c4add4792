using UnityEngine;

/// <summary>
/// Groups boids into clusters by transitive proximity; results are rebuilt on every CountCluster
/// call.
/// </summary>
public class BoidClusterAnalysis : MonoBehaviour
{

    private SingleBoid[] boid;
    private int pop = 0; // total population of boid
    public int group = 0; // total number of clusters
    public int[] id_group; // group number corresponding to the array boid[]
    private float vision_space;

    public Vector3[] cog;
    public float[] rad;
    public int[] cpop;


    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// Must run before CountCluster, since it sizes id_group from the manager's bsum.
    /// </summary>
    public void SetBoid(BoidManager m)
    {
        boid = m.boid;
        pop = m.bsum;
        vision_space = m.vision_space;
        id_group = new int[pop];
    }

    /// <summary>
    /// Boids with id -1 after this call are unconnected or in clusters smaller than minimumpop.
    /// </summary>
    public void CountCluster(int minimumpop)
    {
        for (int i = 0; i < pop; i++)
        {
            id_group[i] = -1;
        }

        // Initialize connectivity matrix for boid using two kinds of array
        // Create symmetric matrix connect[][] and asymmetric matrix high_connect[][]
        bool[][] connect = new bool[pop][];
        // connect keeps direct neighbours only; high_connect grows into the transitive closure, so
        // i reaches k through any chain of neighbours.
        bool[][] high_connect = new bool[pop][];
        for (int n = 0; n < pop; n++)
        {
            connect[n] = new bool[pop];
            high_connect[n] = new bool[pop];
            for (int m = 0; m < pop; m++)
            {
                connect[n][m] = false;
                high_connect[n][m] = false;
            }
        }

        // Build symmetric matrix and asymmetric matrix based on boids distance
        for (int i = 0; i < pop; i++)
        {
            for (int j = 0; j < pop; j++)
            {
                // Strict less-than, so a pair exactly vision_space apart is not linked; the
                // diagonal stays false here.
                if (j != i && Vector3.Distance(boid[i].pos, boid[j].pos) < vision_space)
                {
                    connect[i][j] = true;
                    high_connect[i][j] = true;
                }
            }
        }

        // Degree raising operation of matrices
        // Final connectivity relationship is stored in matrix high_connect[][]
        // By comparing with the initial data in matrix connect[][]
        bool no_change;
        // Repeats until a full pass adds nothing; with pop boids this is O(pop^3) per pass, so
        // cost grows fast with bsum.
        while (true)
        {
            no_change = true;
            for (int i = 0; i < pop; i++)
            {
                for (int j = 0; j < pop; j++)
                {
                    if (high_connect[i][j])
                    {
                        for (int k = 0; k < pop; k++)
                        {
                            if (connect[j][k] && !high_connect[i][k])
                            {
                                // The diagonal can become true here via i->j->i, so only boids
                                // with a neighbour reach themselves.
                                high_connect[i][k] = true;
                                no_change = false;
                            }
                        }
                    }
                }
            }
            if (no_change)
            {
                break;
            }
        }


        // Classify aggregated groups one by one
        int sub_index = -1; // index in subpop[] of the group being counted
        bool[] checkflag = new bool[pop];
        int[] subpop = new int[pop];
        int[] subcluster = new int[pop];

        group = 0;
        // Initialization
        for (int i = 0; i < pop; i++)
        { //grouping
            checkflag[i] = false;
            subpop[i] = 0;
            subcluster[i] = 0;
        }
        // Because high_connect is the closure of a symmetric relation, the first unchecked i's row
        // lists its whole component.
        for (int i = 0; i < pop; i++)
        {
            if (!checkflag[i])
            {
                sub_index = sub_index + 1;

                // First registration of classified groups
                checkflag[i] = true;
                for (int j = 0; j < pop; j++)
                {
                    if (high_connect[i][j])
                    {
                        checkflag[j] = true;
                        // Counts members including i itself only when i has a neighbour, e.g. a
                        // pair gives 2 and a lone boid 0.
                        subpop[sub_index]++;
                    }
                }

                // Registration of effective cluster (with more boids than minimum number)
                // in array id_group[]
                if (subpop[sub_index] >= minimumpop)
                {
                    group++;
                    subcluster[group - 1] = subpop[sub_index];
                    // Only clusters meeting minimumpop receive ids; smaller ones are checked off
                    // but left at -1.
                    id_group[i] = group - 1;

                    // Starting from i+1 is enough, since all earlier members would already have
                    // been checked off.
                    for (int j = i + 1; j < pop; j++)
                    {
                        if (high_connect[i][j])
                        {
                            id_group[j] = group - 1;
                        }
                    }
                }

            }
        }

        cog = new Vector3[group];
        cpop = new int[group];
        rad = new float[group]; // radius of cluster around the cog

        for (int i = 0; i < group; ++i)
        {
            cpop[i] = subcluster[i];

            // Find the center of cluster 
            float f_n = 0;
            Vector3 sum = new Vector3();
            for (int j = 0; j < pop; j++)
            {
                if (id_group[j] == i)
                {
                    sum = sum + boid[j].pos;
                    f_n++;
                }
            }
            // f_n is at least 1 here because every registered cluster has labelled members.
            cog[i] = new Vector3(sum.x / f_n, sum.y / f_n, sum.z / f_n);

            // Measure the maximum distance of a cluster
            float dis = 0;
            for (int j = 0; j < pop; j++)
            {
                if (id_group[j] == i)
                {
                    float f_dis = Vector3.Distance(cog[i], boid[j].pos);
                    if (f_dis > dis)
                    {
                        dis = f_dis;
                    }
                }
            }
            // Radius is the farthest member from the centroid, so a sphere of this radius encloses
            // the whole cluster.
            rad[i] = dis;
        }
    }
}
