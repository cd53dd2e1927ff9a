/*
 * Holds the spin-parent transforms that seeds follow during a rotation, its animator, and the grid
 * cell set by MStart. GetColumn and GetRow need MStart to have run.
 */
using UnityEngine;

public class CellRotationLogic : MonoBehaviour
{
    public Transform[] spinParents;
    public Animator _Anim;

    internal GridCell gridCell
    {
        get;
        private set;
    }
    internal int GetColumn
    {
        get
        {
            return gridCell.column;
        }
    }
    internal int GetRow
    {
        get
        {
            return gridCell.row;
        }
    }

    internal void MStart(GridCell _cell)
    {
        gridCell = _cell;
    }
}
