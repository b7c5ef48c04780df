using System;

public static class ArrayExtensions
{
    /// <summary>
    /// Sets every element of the array to value.
    /// </summary>
    public static void Populate<T>(this T[] array, T value)
    {
        for (int i = 0; i < array.Length; i++)
        {
            array[i] = value;
        }
    }

    public static void ForEach<T>(this T[] array, Action<T> action)
    {
        for (int i = 0; i < array.Length; i++)
        {
            action(array[i]);
        }
    }
}
