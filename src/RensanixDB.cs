/*
 * Loads card titles, texts and flag letters from the "kards" text resource, then deals random
 * cards while avoiding recent repeats. Instance creates the object on demand. Awake registers it
 * and starts the loading coroutine, which parses the JSON and deals a first card that is not
 * Persistent. NextDrinkard filters by flags and by the set of used indices, then SetCurrentKard
 * fills the Current properties. Callers must wait until IsLoadingData is false.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RensanixDB : MonoBehaviour
{
    public string[] Titles;
    public string[] Texts;
    public string[] Flags;
    DrinkardFlags[] ConvertedFlags;
    readonly HashSet<int> usedIxs = new HashSet<int>();
    readonly Dictionary<string, int> titleToIndices = new Dictionary<string, int>();

    static RensanixDB inst = null;
    public static RensanixDB Instance
    {
        get
        {
            if (inst == null)
            {
                // AddComponent runs Awake at once, and Awake sets inst, so inst is set when this
                // returns.
                new GameObject("RensanixDB Obj").AddComponent<RensanixDB>();
            }
            return inst;
        }
    }

    public string CurrentTitle { get; protected set; }
    public string CurrentText { get; protected set; }
    public DrinkardFlags CurrentFlags { get; protected set; }
    public bool IsLoadingData;

    public static string BuildGameRules(int roundCount)
    {
        string[] rules = new string[roundCount];
        RensanixDB db = RensanixDB.Instance;
        for (int ix = 0; ix < roundCount; ix++)
        {
            // While data is loading, NextDrinkard returns without change, so the same card would
            // repeat in every entry.
            db.NextDrinkard(DrinkardFlags.Persistent, DrinkardFlags.None);
            rules[ix] = db.CurrentTitle + ":" + db.CurrentText;
        }
        // Each rule is written as "title:text" and joined with the shared separator.
        return string.Join(GameDataMgr.RuleKardListSeparator, rules);
    }

    public void SetCurrentKard(string title, string text)
    {
        CurrentFlags = DrinkardFlags.None;

        // The first matching title wins. It is marked used and its stored text replaces the
        // argument; an unknown title keeps the given text and gets None flags.
        for (int ix = 0; ix < Titles.Length; ix++)
        {
            if (title == Titles[ix])
            {
                usedIxs.Add(ix);
                text = Texts[ix];
                CurrentFlags = ConvertedFlags[ix];
                break;
            }
        }

        CurrentTitle = title;
        CurrentText = text;
    }

    public void NextDrinkard(DrinkardFlags mustHaveMask, DrinkardFlags excludeMask)
    {
        if (IsLoadingData) { Debug.LogWarning("Trying to get a drinkard while data is still loading!"); return; }
        if (Titles.Length < 1) throw new UnityException("No drinkard data was loaded.");
        int count = Titles.Length;
        // Example: with 8 cards the threshold is 6, so the used set clears once 7 have been dealt.
        int threshold = count * 3 / 4;
        if (usedIxs.Count > threshold)
        {
            usedIxs.Clear();
        }

        int randomIndex = -1;
        int timeoutUses = 2000;
        while (randomIndex < 0)
        {
            // After about 2000 rejections the used set is cleared and 100 more tries are allowed.
            // If the set is already empty, the flags alone reject every card, so the loop exits to
            // the unfiltered pick below.
            if (timeoutUses-- < 0)
            {
                if (usedIxs.Count < 1) break;
                timeoutUses = 100;
                usedIxs.Clear();
            }
            randomIndex = UnityEngine.Random.Range(0, count);
            // Every bit of mustHaveMask must be present, and any bit of excludeMask rejects the
            // card.
            if ((int)mustHaveMask != 0 && (ConvertedFlags[randomIndex] & mustHaveMask) != mustHaveMask) randomIndex = -1;
            else if ((ConvertedFlags[randomIndex] & excludeMask) != 0) randomIndex = -1;
            else if (usedIxs.Contains(randomIndex)) randomIndex = -1;
        }

        if (randomIndex < 0) randomIndex = UnityEngine.Random.Range(0, count);

        SetCurrentKard(Titles[randomIndex], Texts[randomIndex]);
    }

    void Awake()
    {
        // The newest instance replaces the old one and destroys the old object.
        if (inst != null && inst != this) Destroy(inst.gameObject);
        inst = this;
        StartCoroutine(loadDeck());
    }

    IEnumerator loadDeck()
    {
        IsLoadingData = true;
        string deck = null;
        TextAsset ta = Resources.Load<TextAsset>("kards");
        yield return null;

        deck = ta != null ? ta.text : null;
        if (string.IsNullOrEmpty(deck))
        {
            Debug.LogError("kards.json not found, installation may be corrupt.");
            // IsLoadingData stays true here, so NextDrinkard keeps refusing.
            Application.Quit();
            yield break;
        }

        loadCardsFromJson(deck);

        usedIxs.Clear();
        IsLoadingData = false;

        NextDrinkard(DrinkardFlags.None, DrinkardFlags.Persistent);
    }

    void loadCardsFromJson(string json)
    {
        // Each entry is a list: index 1 is the title, 2 the text, and an optional 3 is the flag
        // letters.
        var kards = MiniJSON.Json.Deserialize(json) as List<object>;
        Titles = new string[kards.Count];
        Texts = new string[Titles.Length];
        Flags = new string[Titles.Length];
        ConvertedFlags = new DrinkardFlags[Titles.Length];

        for (int ix = 0; ix < Titles.Length; ix++)
        {
            var kard = kards[ix] as List<object>;
            Titles[ix] = (kard[1] + string.Empty).Trim();
            Texts[ix] = (kard[2] + string.Empty).Trim();
            if (kard.Count > 3)
            {
                Flags[ix] = kard[3] + string.Empty;
                ConvertedFlags[ix] = Flags[ix].Length < 1 ? DrinkardFlags.None : convertFlags(Flags[ix]);
            }
            else
            {
                Flags[ix] = string.Empty;
                ConvertedFlags[ix] = DrinkardFlags.None;
            }
            // With duplicate titles, the last index is the one kept.
            titleToIndices[Titles[ix]] = ix;
        }
    }

    static DrinkardFlags[] flagsArray;
    static char[] flagsLetters;
    DrinkardFlags convertFlags(string p)
    {
        // A letter table is built once and shared by all instances: the first uppercase letter of
        // each enum name, lowercased. Names without one keep the null character.
        if (flagsArray == null)
        {
            string[] names = System.Enum.GetNames(typeof(DrinkardFlags));
            flagsLetters = new char[names.Length];
            flagsArray = (DrinkardFlags[])System.Enum.GetValues(typeof(DrinkardFlags));
            for (int ix = 0; ix < names.Length; ix++)
            {
                for (int jx = 0; jx < names[ix].Length; jx++)
                {
                    if (char.IsUpper(names[ix][jx]))
                    {
                        // char conversion makes some DrinkardFlags correspond to nothing, but that's ok
                        flagsLetters[ix] = char.ToLowerInvariant(names[ix][jx]); // all lower case in json
                        break;
                    }
                }
            }
        }

        DrinkardFlags rslt = DrinkardFlags.None;
        p = p.ToLowerInvariant(); // all lower case in json
        int countFoundPersistentBit = 0;
        for (int ix = 0; ix < p.Length; ix++)
        {
            // A flag letter matching several names ORs in all of them.
            if (p[ix] == 'g') countFoundPersistentBit++; // hardcoded for 'g'; not sure how to assign characters automagically
            else
            {
                for (int jx = 0; jx < flagsLetters.Length; jx++)
                {
                    if (flagsLetters[jx] == p[ix])
                    {
                        rslt |= flagsArray[jx];
                    }
                }
            }
        }
        // The count of 'g' letters is masked to three bits and ORed into the value; "gg" adds 2.
        rslt = (DrinkardFlags)((int)rslt | (countFoundPersistentBit & 7)); // hack
        return rslt;
    }
}
