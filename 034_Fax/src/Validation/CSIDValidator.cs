/*
 * Checks a CSID against a fixed set of allowed characters; an empty string passes because the loop
 * never runs.
 */
namespace Fax.Validation
{
   public class CSIDValidator
    {
        public static bool ValidateCSID(string csid)
        {
            bool csidOK = true;
            foreach (char c in csid)
            {
                if ("abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789+ ".IndexOf(c) == -1)
                    csidOK = false;
            }

            return csidOK;
        }
   }
}
