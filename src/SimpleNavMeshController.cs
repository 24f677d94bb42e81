/*
 * Each frame, moves the target's position onto the nearest navmesh point within 10 units in one
 * area and sends the agent there. Nothing changes if no point is found or if either reference is
 * missing.
 */
using UnityEngine;
using UnityEngine.AI;

public class SimpleNavMeshController : MonoBehaviour
{
    [SerializeField]
    private Transform _targeTranform;
    [SerializeField]
    private NavMeshAgent _agent;

    private NavMeshHit _navHit;

    /// <summary>
    /// Area index for the mask. 1 &lt;&lt; 3 selects only area 3.
    /// </summary>
    [SerializeField]
    private int shift = 3;
    void Update()
    {
        if (!_agent || !_targeTranform)
        {
            return;
        }
        if (NavMesh.SamplePosition(_targeTranform.position, out _navHit, 10f, 1 << shift))
        {
            
                _agent.SetDestination(_navHit.position);

        }

    }

   
}
