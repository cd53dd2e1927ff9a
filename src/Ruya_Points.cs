/*
 * Runs the flowers on the horn: it hands flowers out to callers, later knocks random ones loose
 * and drives their falls, and puts everything back on reset. MStart must run first, because
 * FindFlowers builds both flower lists and the fall pool that every other method uses. A flower
 * moves from _inActiveFlowers to _ActiveActiveFlowers when FindRandomRuyaFlower hands it out. It
 * goes back through PlaceFlowerBack, ResetFlower or LevelReset. Each drop pairs a horn flower with
 * an idle FlowerRigidBody, and Update ticks every fall in _ActiveFlowerFalls each frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;


public class Ruya_Points : MonoBehaviour {
    //Lists
    private List<RuyaFlower> _inActiveFlowers, _ActiveActiveFlowers;
    /// <summary>
    /// Falls in progress; Update ticks each one, and ResetFlower or LevelReset take them out.
    /// </summary>
    private List<FlowerRigidBody> _ActiveFlowerFalls = new List<FlowerRigidBody>();

    //Values
    private float fallDelay = .3f;

    //Others
    private FlowerRigidBody[] _FlowerFalls;
    public Transform _FlowerHolder, _FlowerFallHolder;
    [SerializeField] private RuyaInWorld _RuyaMenu;

    //Custom Methods
    private FlowerRigidBody FindAvailableFlowerFall() {
        // Returns the first fall in pool order that is not active, or null when all are busy, in
        // which case DropFlower drops nothing.
        for (int i = 0; i < _FlowerFalls.Length; i++) {
            if (!_FlowerFalls[i].isActive) {
                return _FlowerFalls[i];
            }
        }
        return null;
    }
    private RuyaFlower FindAvailableFlowerOnHorn() {
        List<RuyaFlower> flowersOnHorn = new List<RuyaFlower>();
        for (int i = 0; i < _ActiveActiveFlowers.Count; i++) {
            if (_ActiveActiveFlowers[i].isOnHorn) {
                flowersOnHorn.Add(_ActiveActiveFlowers[i]);
            }
        }
        // Random.Range with ints excludes the upper bound, so with three horn flowers number is 0,
        // 1 or 2; with none it is 0 and null is returned below.
        int number = Random.Range(0, flowersOnHorn.Count);
        if (flowersOnHorn.Count > 0) {
            return flowersOnHorn[number];
        }
        return null;
    }

    //Derived Methods
    internal void MStart() {
        FindFlowers();
    }

    private void Update() {
        for (int i = 0; i < _ActiveFlowerFalls.Count; i++) {
            _ActiveFlowerFalls[i].MUpdate();
        }
    }

    #region Coroutines
    /// <summary>
    /// When wait is set it waits a whole 6 to 11 seconds (the integer Random.Range excludes 12),
    /// then pairs a random horn flower with a free fall. If either is missing nothing happens.
    /// Otherwise the flower switches to physics, the fall takes it, and a ResetFlower is scheduled.
    /// </summary>
    IEnumerator DropFlower(bool doAnotherDrop = true, bool wait = true) {
        if (wait)
            yield return new WaitForSeconds(Random.Range(6, 12));

        FlowerRigidBody flowerFall = FindAvailableFlowerFall();
        RuyaFlower flower = FindAvailableFlowerOnHorn();
        if (flowerFall != null && flower != null) {
            flower.SetPhysics();
            flowerFall.SetFlower(ref flower);
            _ActiveFlowerFalls.Add(flowerFall);
            StartCoroutine(ResetFlower(flowerFall, flower));
        }
    }

    IEnumerator ResetFlower(FlowerRigidBody flowerFall, RuyaFlower flower) {
        // Ten seconds after the drop the fall and the flower are reset, and the flower returns to
        // the free list so it can be handed out again.
        yield return new WaitForSeconds(10);
        flowerFall.Reset();
        flower.LevelReset();
        _ActiveFlowerFalls.Remove(flowerFall);
        _ActiveActiveFlowers.Remove(flower);
        _inActiveFlowers.Add(flower);
    }
    #endregion
    #region Level Functions

    private void FindFlowers() {
        _inActiveFlowers = new List<RuyaFlower>();
        _ActiveActiveFlowers = new List<RuyaFlower>();
        int i = 0;
        // The i-th HornFlower-tagged child is linked to _RuyaMenu.Flowers[i], so the tagged
        // children and that list must line up in order.
        foreach (RectTransform child in _FlowerHolder) {
            if (child.tag == "HornFlower") {
              _inActiveFlowers.Add(child.GetComponent<RuyaFlower>());
                _inActiveFlowers[i].MStart();
                _inActiveFlowers[i].SetParent(this, _RuyaMenu.Flowers[i]);
                i++;
            }
        }


        i = 0;
        // Sized to every child; entries stay null where the child lacks the FlowerFall tag.
        _FlowerFalls = new FlowerRigidBody[_FlowerFallHolder.childCount];
        foreach (RectTransform child in _FlowerFallHolder) {
            if (child.tag == "FlowerFall") {
                _FlowerFalls[i] = child.GetComponent<FlowerRigidBody>();
                _FlowerFalls[i].MStart();
                i++;
            }
        }
    }

    internal RuyaFlower FindRandomRuyaFlower() {
        int index;
        RuyaFlower n_Flower;
        // A free flower is preferred: a random one moves to the active list and is returned.
        if (_inActiveFlowers.Count > 0) {
            index = Random.Range(0, _inActiveFlowers.Count);
            n_Flower = _inActiveFlowers[index];
            _inActiveFlowers.RemoveAt(index);
            _ActiveActiveFlowers.Add(n_Flower);
            return n_Flower;

        }
        // With no free flower left, a random active flower still on the horn is returned, and
        // neither list changes.
        List<RuyaFlower> flowersOnHorn = _ActiveActiveFlowers.Where(r => r.isOnHorn).ToList();
        index = Random.Range(0, flowersOnHorn.Count);
        n_Flower = flowersOnHorn[index];
        return n_Flower;

    }

    internal void PlaceFlowerBack(RuyaFlower flower) {
        _ActiveActiveFlowers.Remove(flower);
        _inActiveFlowers.Add(flower);
    }

    /// <summary>
    /// For example, 5 active flowers give 5 × 0.3 × 3 = 4.5 s, as Level_Failed spaces drops 0.9 s
    /// apart.
    /// </summary>
    internal void LevelFailed(ref float timeToWait) {
        timeToWait = _ActiveActiveFlowers.Count * fallDelay * 3;
        StartCoroutine(Level_Failed());
    }

    IEnumerator Level_Failed() {
        // The bound is read on each pass. Each drop skips the random wait, so with 3 active
        // flowers the drops start at 0, 0.9 and 1.8 s.
        for (int i = 0; i < _ActiveActiveFlowers.Count; i++) {
            StartCoroutine(DropFlower(false, false));
            yield return new WaitForSeconds(fallDelay * 3);
        }
       
    }

    internal void LevelReset() {
        // Pending drops and resets are stopped first, so no later ResetFlower moves a flower a
        // second time.
        StopAllCoroutines();
        // Every active flower is reset and returned to the free list before the active lists are
        // cleared below.
        for (int i = 0; i < _ActiveActiveFlowers.Count; i++) {
            _ActiveActiveFlowers[i].LevelReset();
            _inActiveFlowers.Add(_ActiveActiveFlowers[i]);
        }
        for (int i = 0; i < _ActiveFlowerFalls.Count; i++) {
            _ActiveFlowerFalls[i].Reset();
        }
        _ActiveActiveFlowers.Clear();
        _ActiveFlowerFalls.Clear();
    }
    #endregion
}
