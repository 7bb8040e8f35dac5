/*
 * Picks one item from a collection at random, with each item's chance proportional to its bias
 * amount. Both overloads sum the biases, draw an integer below that total, then walk the items,
 * accumulating biases until the draw falls inside an item's range. Items with zero bias can never
 * be chosen, and an all-zero selection yields null.
 */
using System.Collections.Generic;
using UnityEngine;

public static class BiasedRandom
{
    public interface BiasedRandomItem
    {
        int GetBiasAmount();
        object GetObject();
    }

    public static T GetRandomBiased<T>(List<T> selection) where T : class, BiasedRandomItem
    {
        int total = 0;
        foreach (T item in selection)
        {
            total += item.GetBiasAmount();
        }

        // An empty selection or all-zero biases leaves total at 0, so null is returned before
        // Random.Range is given an empty range.
        if (total == 0)
        {
            return null;
        }

        // Unity's integer Random.Range excludes its maximum, so rndPick lies in 0 to total minus
        // 1.
        int rndPick = Random.Range(0, total);
        int itemPicked = 0;
        // find item in list that matches rndPick 
        foreach (T item in selection)
        {
            if (rndPick >= itemPicked)
            {
                int itemChance = item.GetBiasAmount();
                // Example: biases 2, 0, 3 give total 5; with rndPick 3, the first item raises
                // itemPicked to 2 (3 is not below 2), the zero item is skipped, and the third
                // raises it to 5, so it is returned.
                if (itemChance != 0)
                {
                    itemPicked += itemChance;
                    if (rndPick < itemPicked)
                    {
                        return item;
                    }
                }
            }

        }
        return null;
    }

    /// <summary>
    /// Same selection procedure as the generic list overload, for an array typed by the interface.
    /// </summary>
    public static BiasedRandomItem GetRandomBiased(BiasedRandomItem[] selection)
    {
        int total = 0;
        foreach (BiasedRandomItem item in selection)
        {
            total += item.GetBiasAmount();
        }

        if (total == 0)
        {
            return null;
        }

        int rndPick = Random.Range(0, total);
        int itemPicked = 0;
        // find item in list that matches rndPick
        foreach (BiasedRandomItem item in selection)
        {
            if (rndPick >= itemPicked)
            {
                int itemChance = item.GetBiasAmount();
                if (itemChance != 0)
                {
                    itemPicked += itemChance;
                    if (rndPick < itemPicked)
                    {
                        return item;
                    }
                }
            }
        }
        return null;
    }
}
