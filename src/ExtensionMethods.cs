using System.Collections.Generic;

namespace ExtensionMethods
{
    public static class ListExtensions
    {
        private static System.Random random = new System.Random();

        /// <summary>
        /// Shuffles the list in place (Fisher-Yates), so every order is equally likely.
        /// </summary>
        public static void Shuffle<T>(this List<T> list)
        {
            for (int i = list.Count - 1; i > 0; i--) {
                int j = random.Next(i + 1);
                T item = list[i];
                list[i] = list[j];
                list[j] = item;
            }
        }
    }
}
