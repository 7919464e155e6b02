/*
 * Shuffles an array in place with two passes: a Fisher–Yates pass from the end, then a forward
 * pass that swaps each slot with a random later one. Integer Random.Range excludes its upper
 * bound.
 */
using UnityEngine;


static class RandomExtensions
{
    public static void Shuffle<T>(T[] array)
    {
        for (int i = array.Length; i > 1; i--)
        {
            int j = Random.Range(0, i);
            var tmp = array[j]; array[j] = array[i - 1]; array[i - 1] = tmp;
        }
        for (int i = 0; i < array.Length; i++)
        {
            int rndIndex = Random.Range(i, array.Length);
            T tempGo = array[rndIndex];
            array[rndIndex] = array[i];
            array[i] = tempGo;
        }
    }
}
