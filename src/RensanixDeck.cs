/*
 * Deals random cards the same way as RensanixDB, from Titles, Texts and Flags arrays that the
 * caller fills in. NextDrinkard picks an index whose flags include every bit of the mask and that
 * has not been used recently, then SetCurrentKard fills the Current properties.
 */
using UnityEngine;
using System.Collections.Generic;

public class RensanixDeck
{
    public string[] Titles;
    public string[] Texts;
    public DrinkardFlags[] Flags;
    public string CurrentTitle { get; protected set; }
    public string CurrentText { get; protected set; }
    public DrinkardFlags CurrentFlags { get; protected set; }

    readonly HashSet<int> usedIxs = new HashSet<int>();

    public bool IsLoadingData;

    public void SetCurrentKard(string title, string text)
    {
        CurrentFlags = DrinkardFlags.None;

        for (int ix = 0; ix < Titles.Length; ix++)
        {
            if (title == Titles[ix])
            {
                usedIxs.Add(ix);
                text = Texts[ix];
                CurrentFlags = Flags[ix];
                break;
            }
        }

        CurrentTitle = title;
        CurrentText = text;
    }

    public void NextDrinkard(bool persistDebug)
    {
        // When true, only Persistent cards are dealt.
        NextDrinkard(persistDebug ? DrinkardFlags.Persistent : DrinkardFlags.None);
    }

    public void NextDrinkard(DrinkardFlags flagMask)
    {
        int count = Titles.Length;
        // Example: with 5 cards the threshold is 3, so the used set clears once 4 have been dealt.
        int threshold = count - 2;
        if (usedIxs.Count > threshold)
        {
            usedIxs.Clear();
        }

        int randomIndex = -1;
        int timeoutUses = 2000;
        // The loop gives up after 2000 tries.
        while (randomIndex < 0 && timeoutUses-- > 0)
        {
            randomIndex = Random.Range(0, count);
            if ((int)flagMask != 0 && (Flags[randomIndex] & flagMask) != flagMask) randomIndex = -1;
            else if (usedIxs.Contains(randomIndex)) randomIndex = -1;
        }

        // This fallback ignores both the mask and the used set.
        if (randomIndex < 0) randomIndex = Random.Range(0, count);

        SetCurrentKard(Titles[randomIndex], Texts[randomIndex]);
    }
}
