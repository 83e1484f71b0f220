/*
 * Parses a string as an int and returns 0, after logging the exception, when parsing fails on
 * null, non-numeric or overflowing input.
 */
using System;
 
namespace B1CRBridge.PLD.Util
{
    public class StringUtil
    {
        public static int ToInt(String str)
        {
            int result = 0;
            try
            {
                result = int.Parse(str);
            }
            catch (Exception ex)
            {
                Logger.LogException(null, ex);
            }

            return result;

        }
    }
}
