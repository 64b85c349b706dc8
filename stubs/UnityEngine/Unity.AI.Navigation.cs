// Plain stand-in for Unity's NavMeshSurface: there is nothing to bake, agents walk on the terrain.
using UnityEngine;

namespace Unity.AI.Navigation
{
    public class NavMeshSurface : MonoBehaviour
    {
        public LayerMask layerMask = -1;
        public void BuildNavMesh() { }
    }
}
