/*
 * The world character, whose flowers are the children of flowerParent. On a win it shows the
 * activated flowers, then FlowerDisplay knocks them off the horn in four waves, waits 5 s and
 * resets them all to the parent.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RuyaInWorld : RUYA
{
    public Transform flowerParent;
    public Transform flowerNewParent;
    private RuyaFlowerInMenu[] flowers;
    private const int numberOfWinJumps = 4;

    internal RuyaFlowerInMenu[] Flowers { get => flowers; }

    protected override void MStart()
    {
        base.MStart();
        FindFlowers();
    }

    internal void Test()
    {
        Won();
        StartCoroutine(FlowerDisplay());
    }

    internal void WinPrepareFlowers()
    {
        ShowAllFlowers();
    }

    internal void Flower_Display()
    {
        StartCoroutine(FlowerDisplay());
    }
    /// <summary>
    /// Each wave picks from flowers still on the horn, and only activated ones fly off; waves are
    /// 0.3 s apart.
    /// </summary>
    IEnumerator FlowerDisplay()
    {
        yield return new WaitForSeconds(.1f);
        List<RuyaFlowerInMenu> currentFlowersToPick = new List<RuyaFlowerInMenu>();
        for(int c = 0; c<numberOfWinJumps;c++)
        {
            currentFlowersToPick = FindRandomFlowers(ref c);

            for (int i =0; i<currentFlowersToPick.Count;i++)
            {
                if (currentFlowersToPick[i].activated)
                {
                    currentFlowersToPick[i].ActivateFromHorn();
                    yield return new WaitForSeconds(.01f);
                    currentFlowersToPick[i].FlyOffHorn(ref flowerNewParent);
                    yield return new WaitForSeconds(.01f);
                    yield return (new WaitForEndOfFrame());
                }
            }
            yield return new WaitForSeconds(.3f);
        }
        yield return new WaitForSeconds(5);
        for (int i = 0; i < flowers.Length; i++)
            flowers[i].Reset(ref flowerParent);
        yield return null;
    }

    private void ShowAllFlowers()
    {
        for (int i = 0; i < flowers.Length; i++)
            if (flowers[i].activated)
                flowers[i].ShowFlower();
    }

    /// <summary>
    /// Early waves keep flowers.Length / 4 after an integer division, so 10 flowers give 2 per
    /// wave; the last wave takes every flower still on the horn. The list is shuffled before it is
    /// cut.
    /// </summary>
    List<RuyaFlowerInMenu> FindRandomFlowers(ref int wave)
    {
        List<RuyaFlowerInMenu> FlowerList = new List<RuyaFlowerInMenu>();
        int flowersToShow;
        if (wave < (numberOfWinJumps-1))
        {
            flowersToShow = Mathf.RoundToInt(flowers.Length / (numberOfWinJumps));
        }
        else
        {
            flowersToShow = flowers.Length;
        }
        for (int f = 0; f < flowers.Length; f++)
        {
            if (flowers[f].isOnHorn)
            {
                FlowerList.Add(flowers[f]);
            }
        }
        StaticGameTools.Shuffle<RuyaFlowerInMenu>(FlowerList);
        if(wave<(numberOfWinJumps-1))
        {
            int range = Mathf.RoundToInt(flowers.Length / (numberOfWinJumps));
            FlowerList.RemoveRange(range, FlowerList.Count - range);
        }
        return FlowerList;
    }
    /// <summary>
    /// Fills flowers in child order; every child needs a RuyaFlowerInMenu.
    /// </summary>
    void FindFlowers()
    {
        int i = 0;
        flowers = new RuyaFlowerInMenu[flowerParent.childCount];

        foreach (Transform t in flowerParent)
        {
            flowers[i] = t.GetComponent<RuyaFlowerInMenu>();
            flowers[i].MStart();
            i++;
        }
    }
}
