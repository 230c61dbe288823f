/*
 * Shuffles the given array in place with a Fisher–Yates pass and returns that same array.
 */
using System;

public class ArrayShuffle
{
	private static Random _random = new Random();

	public static T[] Shuffle<T>(T[] array)
	{
		for (int n = array.Length; n > 1; n--)
		{
			int k = _random.Next(n);
			var temp = array[k];
			array[k] = array[n - 1];
			array[n - 1] = temp;
		}

		return array;
	}
}
