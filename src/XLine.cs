/*
 * Draws the player's line with a two-point LineRenderer. Point 0 sits on the latest committed
 * corner, and point 1 follows the mouse every frame while the button is held and the base line is
 * active. Releasing the button resets everything. Corners are raised by 0.075 in y and stacked in
 * oldSegments, so RemoveSegment can move point 0 back to the previous corner. AddAnimation places
 * and turns the animator for the current segment count.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class XLine : XLineBase {
    public LineRenderer _Line;
    /// <summary>
    /// Committed corners, already raised by 0.075; the last entry is always where point 0 is
    /// pinned.
    /// </summary>
    internal List<Vector3> oldSegments = new List<Vector3>();
    public Animator[] lineAnims;
    public ParticleSystem fingerPs;
    /// <summary>
    /// Takes sorting layer and order from a SpriteRenderer on the same object when it has one; a
    /// LineRenderer's object holds none, so the layer stays "Line".
    /// </summary>
    protected override void MStart() {
        base.MStart();
        _Line.positionCount = 2;
        _Line.sortingLayerName = "Line";
        SpriteRenderer spExt = _Line.GetComponent<SpriteRenderer>();
        if (spExt != null) {
            _Line.sortingLayerID = spExt.sortingLayerID;
            _Line.sortingOrder = spExt.sortingOrder;
        }
    }

    internal override void StartLine(Vector3 Xposition) {
        // Only the first start records a corner and shows the line; the base call runs either way.
        if (!clicked) {
            Xposition.y += 0.075f;
            oldSegments.Add(Xposition);
            _Line.gameObject.SetActive(true);
            _Line.SetPosition(0, Xposition);
            fingerPs.Play();
        }
        base.StartLine(Xposition);
    }

    void Update() {
        MUpdate();
    }

    void MUpdate() {
        // Held button with an active line extends it; a released button on an active line clears
        // it.
        if (Input.GetMouseButton(0) && line.active) {
            LineUpdate();
        } else if (!Input.GetMouseButton(0) && line.active) {
            ResetLine();
        }
    }

    public void AddAnimation(ShapeManager.direction dir, Vector3 pos) {
        pos.y += 0.075f;
        // Index numberOfI - 1 means numberOfI must be between 1 and lineAnims.Length, e.g.
        // numberOfI 2 uses lineAnims[1].
        lineAnims[numberOfI - 1].transform.position = pos;
        // Rotation about z: right 0, up 90, down -90, left 180; other values keep the previous
        // rotation.
        if (dir == ShapeManager.direction.down) {
            lineAnims[numberOfI - 1].transform.eulerAngles = new Vector3(0, 0, -90);
        } else if (dir == ShapeManager.direction.up) {
            lineAnims[numberOfI - 1].transform.eulerAngles = new Vector3(0, 0, 90);
        } else if (dir == ShapeManager.direction.right) {
            lineAnims[numberOfI - 1].transform.eulerAngles = new Vector3(0, 0, 0);
        } else if (dir == ShapeManager.direction.left) {
            lineAnims[numberOfI - 1].transform.eulerAngles = new Vector3(0, 0, 180);
        }
        lineAnims[numberOfI - 1].SetBool("ShowLine", true);
    }

    internal override void AddSegment(Vector3 pos) {
        base.AddSegment(pos);
        pos.y += 0.075f;
        oldSegments.Add(pos);
        _Line.SetPosition(0, pos);
    }

    internal override void RemoveSegment() {
        // Needs at least two entries, so a corner remains to repin point 0 after the pop.
        oldSegments.RemoveAt(oldSegments.Count - 1);
        // Hides the animator at the current count before the base call runs.
        lineAnims[numberOfI - 1].SetBool("ShowLine", false);
        _Line.SetPosition(0, oldSegments[oldSegments.Count - 1]);
        base.RemoveSegment();
    }

    protected override void LineUpdate() {
        base.LineUpdate();
        Vector3 pos = _Cam.ScreenToWorldPoint(Input.mousePosition);
        // The mouse point gets a fixed z of 10 rather than the camera's.
        pos.z = 10f;
        _Line.SetPosition(1, pos);
        fingerPs.transform.position = pos;
    }

    internal override void ResetLine() {
        base.ResetLine();
        oldSegments.Clear();
        _Line.gameObject.SetActive(false);
        fingerPs.Stop();
        // Hides every animator, not only those shown.
        for (int i = 0; i < lineAnims.Length; i++) {
            lineAnims[i].SetBool("ShowLine", false);
        }
    }

}
