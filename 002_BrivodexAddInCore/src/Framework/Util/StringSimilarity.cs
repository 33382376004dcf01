/*
 * Scores how alike two strings are, from 0 to 1. It starts from the Levenshtein edit distance,
 * computed with the Wagner-Fischer table and divided by the longer length. A bonus is added when
 * one string contains the other, and the sum is capped at 1. Null arguments throw on the Length
 * access.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Brivodex.AddIn.Core.Framework.Util
{
    public class WagnerFischerSubstringSimilarity: IStringSimilarity
    {
        private readonly WagnerFischer _wagnerFischer = new WagnerFischer();

        public float GetSimilarity(string first, string second)
        {
            // Two empty strings are equal; both ratios below would divide zero by zero.
            if (first.Length == 0 && second.Length == 0)
            {
                return 1;
            }

            var substringSimilarity = 0f;
            if (first.Contains(second) || second.Contains(first))
            {
                // For "abc" and "abcdef" the bonus is 3/6 = 0.5. When exactly one string is empty
                // it still matches through Contains(""), but the bonus is 0/length = 0.
                substringSimilarity = Math.Min(first.Length, second.Length) / (float)Math.Max(first.Length, second.Length);
            }

            var distance = _wagnerFischer.GetDistance(first, second);
            // For "abc" and "abcdef" the distance is 3, so 1 - 3/6 + 0.5 = 1.0. An empty string
            // against "xyz" gives 1 - 3/3 + 0 = 0. Distance is a float, so the division is not
            // truncated.
            return Math.Min(1 - (distance / Math.Max(first.Length, second.Length)) + substringSimilarity, 1);
        }
    }


    public class WagnerFischer
    {
        public float GetDistance(string first, string second)
        {
            // Cell [i, j] ends up holding the edit distance between the first i characters of
            // first and the first j characters of second.
            var matrix = new int[first.Length + 1, second.Length + 1];

            SetAllToZero(matrix);

            for (var i = 1; i <= first.Length; i++)
            {
                // Column zero: turning i characters into the empty string takes i deletions; the
                // next loop does the same for row zero with insertions.
                matrix[i, 0] = i;
            }

            for (var j = 1; j <= second.Length; j++)
            {
                matrix[0, j] = j;
            }

            for (var i = 1; i <= first.Length; i++)
            {
                for (var j = 1; j <= second.Length; j++)
                {
                    // Each cell extends the cheapest of its three neighbours; "kitten" against
                    // "sitting" ends at 3.
                    var replacementCost = first[i - 1] == second[j - 1] ? 0 : 1;
                    matrix[i, j] = new List<int>
                    {
                        matrix[i - 1, j] + 1, // Deletion
                        matrix[i, j - 1] + 1, // Insertion
                        matrix[i - 1, j - 1] + replacementCost, // Substitution
                    }.Min();
                }
            }

            return matrix[first.Length, second.Length];
        }

        private void SetAllToZero(int[,] matrix)
        {
            for (var i = 0; i < matrix.GetUpperBound(0); i++)
            {
                for (var j = 0; j < matrix.GetUpperBound(1); j++)
                {
                    matrix[i, j] = 0;
                }
            }
        }
    }
}
