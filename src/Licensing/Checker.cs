/*
 * Reports whether two strings are equal by culture-sensitive CompareTo; str1 must not be null.
 */
using System;

namespace Licensing
{
    public class Checker
    {
        public bool StringMatch(string str1, string str2)
        {
            if (str1.CompareTo(str2) == 0)
            {
                return true;
            }

            return false;
        }
        

    }
}
