/*
 * Plays a scripted tutorial line. StartLine colours the base line, gathers every point at the
 * start's screen position and puts the hand there. Each Add_Segment then tweens the remaining
 * points from the previous corner to the next over one second, redrawing the line and moving the
 * hand on each update, and sets canNextLine when the tween finishes. ResetLine also cancels a
 * running tween.
 */
using UnityEngine;

public class XLineTut : XLineBase {

    private Vector3 previousPos;

    public TutorialLines _tutorialLines;
    public UITutorial _UITut;
    public bool canNextLine = true;
    public Camera cam;

    public void StartLine(Color col, Vector3 Xposition) {

        Xposition.y += 0.075f;
        line.SetColor(col);
        // The line is inactive while points are rewritten, then turned back on and drawn once.
        line.active = false;
        Vector3 posS = cam.WorldToScreenPoint(Xposition);
        _UITut.hand.position = Xposition;
        posS.z = 0;
        // With all points in one place, the line shows nothing until segments are tweened out.
        for (int i = 0; i < line.points2.Count; i++) {
            line.points2[i] = posS;
        }
        previousPos = posS;
        line.active = true;
        line.Draw();
    }

    public void Add_Segment(Vector3 pos) {
        pos.y += 0.075f;
        Vector3 posS = Camera.main.WorldToScreenPoint(pos);
        posS.z = 0;
        numberOfI++;
        // From the previous segment's end, so a cancelled tween leaves no corner part-way.
        for (int i = numberOfI - 1; i < line.points2.Count; i++) {
            line.points2[i] = previousPos;
        }
        LeanTween.cancel(gameObject);
        LeanTween.value(gameObject, previousPos, posS, 1).setOnComplete(LineDrawingComplete).setOnUpdate((Vector3 val) => {
            // Points before numberOfI stay fixed; e.g. numberOfI 2 leaves points2[0] and
            // points2[1] and moves the rest.
            for (int i = numberOfI; i < line.points2.Count; i++) {
                line.points2[i] = val;
            }
            Vector3 worldVal = Camera.main.ScreenToWorldPoint(val);
            worldVal.z = pos.z;
            _UITut.hand.position = worldVal;
            line.Draw();

        }).setEase(LeanTweenType.easeOutQuad);
        // Set at once, so the next segment starts from this target even if the tween is cancelled.
        previousPos = posS;

    }

    void LineDrawingComplete() {
        canNextLine = true;
    }


    internal override void ResetLine() {
        base.ResetLine();
        LeanTween.cancel(gameObject);
    }
}
