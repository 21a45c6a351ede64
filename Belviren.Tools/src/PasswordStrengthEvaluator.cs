using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace Belviren.Tools
{
    /// <summary>
    /// taken from http://www.codeproject.com/Articles/861200/Password-Strength-Algorithms-and-Implementation
    /// </summary>
    public static class PasswordStrengthEvaluator
    {
        public static int ValidatePwStrength(string pw, out int numberOfSpecialCharaters, out int numberOfLowerCaseCharaters, out int numberOfUpperCaseCharaters, out int numberOfNumericCharaters)
        {
            numberOfSpecialCharaters = 0;
            numberOfLowerCaseCharaters = 0;
            numberOfUpperCaseCharaters = 0;
            numberOfNumericCharaters = 0;
            if (string.IsNullOrEmpty(pw)) return 0;
            int score = 0;
            // Create a regualar expression to determine if the password has any special characters.
            Regex regexPassValue1 = new Regex("[^a-zA-Z0-9]");
            // Create a regualar expression to determine if the password have any lower case characters.
            Regex regexPassValue2 = new Regex("[a-z]");
            // Create a regualar expression to determine if the password have any upper case characters.
            Regex regexPassValue3 = new Regex("[A-Z]");
            // Create a regualar expression to determine if the password have any digit.
            Regex regexPassValue4 = new Regex("[0-9]");
            // Loop through the password, checking each letter to see if it is a special character, count them each time they accur.
            foreach (char letter in pw)
            {
                if (regexPassValue1.IsMatch(letter.ToString(CultureInfo.InvariantCulture)))
                {
                    ++numberOfSpecialCharaters;
                }

                else if (regexPassValue2.IsMatch(letter.ToString(CultureInfo.InvariantCulture)))
                {
                    ++numberOfLowerCaseCharaters;
                }

                else if (regexPassValue3.IsMatch(letter.ToString(CultureInfo.InvariantCulture)))
                {
                    ++numberOfUpperCaseCharaters;
                }

                else if (regexPassValue4.IsMatch(letter.ToString(CultureInfo.InvariantCulture)))
                {
                    ++numberOfNumericCharaters;
                }
            }
            int[] characterCounts = { numberOfSpecialCharaters, numberOfLowerCaseCharaters, numberOfUpperCaseCharaters, numberOfNumericCharaters };
            int max = characterCounts.Max();
            int min = characterCounts.Min();
            // Make sure we have at least one of any group
            if (max > 0)
            {
                score = Unique(pw, 0) + (min - max) + pw.Length;
            }
            return score;
        }

        /// <summary>
        /// Scores the uniqness of the sting from position going up
        /// This helps password strenght like "22222222" or abczefghij" into a lower strenght
        /// </summary>
        /// <param name="str">string to score</param>
        /// <param name="pos">position in string</param>
        /// <returns>score for uniqness</returns>
        private static int Unique(string str, int pos)
        {
            int out_pos = pos;
            if (str.Length > 0)
            {
                str = str.Replace(str[0].ToString(), string.Empty);
                out_pos++;
                out_pos = Unique(str, out_pos);
            }
            return out_pos;
        }
    }
}
