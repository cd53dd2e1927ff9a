/*
 * Draws a swipe trail as a screen-space Vectrosity line. numberOfI counts the points in use:
 * StartLine sets the first, AddSegment appends, RemoveSegment drops the last, and ResetLine hides
 * the line and starts over.
 */
using UnityEngine;
using UnityEngine.UI;
using Vectrosity;

public class XLineBase : MonoBehaviour
{
    protected VectorLine line;
    public VectorObject2D OBJ;

    protected bool clicked;
    
    protected int numberOfI = 0;

    [SerializeField]
    protected Camera _Cam;

    private void Start()
    {
        MStart();
    }

    protected virtual void MStart()
    {

        line = OBJ.vectorLine;
        line.Draw();
        // Width is 3% of the screen width, for example 32.4 for a 1080-pixel screen.
        line.SetWidth(Screen.width / 100f * 3f);

        ResetLine();

    }
    internal virtual void StartLine(Vector3 Xposition)
    {

        // Only the first call after a reset adds a point; later calls are ignored until ResetLine
        // clears clicked.
        if (!clicked)
        {
            Vector3 pos = _Cam.WorldToScreenPoint(Xposition);
            pos.z = 0;


            line.points2[numberOfI] = pos;
            numberOfI++;
            clicked = true;
            line.active = true;

        }
    }
    internal virtual void AddSegment(Vector3 pos)
    {
        pos.y += 0.075f;
        Vector3 screenPos = _Cam.WorldToScreenPoint(pos);
        screenPos.z = 0;
        
        line.points2[numberOfI] = screenPos;
        numberOfI++;

    }

    internal virtual void RemoveSegment()
    {
        numberOfI--;
    }

    protected virtual void LineUpdate()
    {
        // Unused slots are collapsed onto the last point, so the fixed-size list draws only the
        // used segments. This needs at least one point, because it reads index numberOfI - 1.
        for (int i = numberOfI; i < line.points2.Count; i++)
        {
            line.points2[i] = line.points2[numberOfI - 1];

        }
        line.Draw();
    }

    internal virtual void ResetLine()
    {
        numberOfI = 0;
        line.active = false;
        clicked = false;
    }





}
