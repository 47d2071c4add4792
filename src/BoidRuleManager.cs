/*
 * Links flocking rules to the boids held by a BoidManager. SetBoid takes the manager's boid array
 * and count, then hands its shared vision and neighbor spaces to each boid. ApplyRules then runs
 * whichever rules are switched on.
 */
using UnityEngine;

public class BoidRuleManager : MonoBehaviour
{
    bool is_vision_space_global = true;
    bool is_neighbor_space_global = true;

    private SingleBoid[] boid;
    /// <summary>
    /// Loop bound for SetBoid. It comes from bsum rather than boid.Length, so a bsum larger than
    /// the array throws IndexOutOfRangeException.
    /// </summary>
    private int pop;

    public bool rule1;
    public bool rule2;
    public bool rule3;

    public float c1 = 0.1f;
    public float c2 = 5f;
    public float c3 = 0.01f;

    #region Main process

    // initialize
    // Start is called before the first frame update
    void Start()
    {

    }

    public void SetBoid(BoidManager m)
    {
        boid = m.boid;
        pop = m.bsum;

        if (is_vision_space_global)
        {
            for (int i = 0; i < pop; i++)
            {
                boid[i].SetVisionSpace(m.vision_space);
            }
        }

        if (is_neighbor_space_global)
        {
            for (int i = 0; i < pop; i++)
            {
                boid[i].SetNeighborSpace(m.neighbor_space);
            }
        }
    }

    /// <summary>
    /// Enabled rules always run in the fixed order 1, 2, 3.
    /// </summary>
    public void ApplyRules()
    {
        if (rule1)
        {
            ApplyRule1();
        }
        if (rule2)
        {
            ApplyRule2();
        }
        if (rule3)
        {
            ApplyRule3();
        }
    }

    // rule
    void ApplyRule1()
    {

    }

    void ApplyRule2()
    {

    }

    void ApplyRule3()
    {

    }


    #endregion
}
