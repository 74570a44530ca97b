/*
 * Checks form input for phone-number characters and turns typed money amounts into decimals
 * rounded to cents.
 */
using System;

namespace DayCareRecordingPelviTor.Utilities
{
    public static class InputValidator
    {
        public static bool IsPhoneLike(string? value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return false;
            }

            // Only digits, '+', '-', parentheses and spaces are allowed, so "555-0101" and "+1
            // (555) 0101" pass while "ext. 5" fails; length is not checked.
            foreach (char ch in value)
            {
                if (!char.IsDigit(ch) && ch != '+' && ch != '-' && ch != '(' && ch != ')' && ch != ' ')
                {
                    return false;
                }
            }

            return true;
        }

        public static decimal ParseMoney(string? value)
        {
            // Currency style with the invariant culture accepts thousands separators and
            // parentheses for negatives, so "1,234.50" and "(12.00)" both parse. Anything else
            // throws instead of returning zero.
            if (!decimal.TryParse(value, System.Globalization.NumberStyles.Currency, System.Globalization.CultureInfo.InvariantCulture, out var amount))
            {
                throw new InvalidOperationException("Enter a valid money amount.");
            }

            // Rounds to two places with halves away from zero: 10.005 becomes 10.01 and -10.005
            // becomes -10.01.
            return decimal.Round(amount, 2, MidpointRounding.AwayFromZero);
        }
    }
}
