// Replacement for the Vectrosity library's VectorObject2D: the component that holds a VectorLine made in the
// Inspector (scene code sets its `line` field, as the Inspector would).
using UnityEngine;

namespace Vectrosity
{
    public class VectorObject2D : MonoBehaviour
    {
        [SerializeField]
        private VectorLine line = null;

        public VectorLine vectorLine { get { return line; } }
    }
}
