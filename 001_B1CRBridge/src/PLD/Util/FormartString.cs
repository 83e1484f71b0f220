/*
 * Tests whether a character is an ASCII digit from '0' through '9'.
 */
namespace B1CRBridge.PLD.Util
{
    public class FormartString
    {
        public static bool IsDigital(char digital)
        {
            return digital >= '0' && digital <= '9';
        }
    }
}
