/*
 * Holds shared validation limits and patterns: length bounds for email and password, a loose email
 * pattern, and anchored patterns that meter model names are matched against.
 */
namespace ZalbeDex.UploadMeterData.Util.Validation
{
    public class Constant
    {
        public static readonly int LimitEmailMinLength = 6;
        public static readonly int LimitEmailMaxLength = 50;
        public static readonly int LimitPasswordMinLength = 6;
        public static readonly int LimitPasswordMaxLength = 20;

        /// <summary>
        /// Requires one @ with a dot somewhere after it and no whitespace anywhere; it checks shape
        /// only.
        /// </summary>
        public static readonly string VerifyEmail = "^[^\\s@]+@[^\\s@]+\\.[^\\s@]+$";


        public static readonly string VerifyOnCallExtra = "^On Call Extra$";
        public static readonly string VerifyOnCallSure = "^On Call Sure$";
        public static readonly string VerifyOnCallPlus = "^On Call Plus$";
        public static readonly string VerifyOnCallPlusII = "^On Call Plus II$";
        public static readonly string VerifyOnCallPlusCF = "^On Call Plus Code Free$";
        public static readonly string VerifyOnCalVivid = "^On Call Vivid$";
        public static readonly string VerifyOnCalSharp = "^On Call Sharp$";
        /// <summary>
        /// Unlike the exact patterns above, the GK and GU patterns accept any text after the
        /// prefix.
        /// </summary>
        public static readonly string VerifyOnCalGK = "^On Call GK.*$";
        public static readonly string VerifyOnCalGU = "^On Call GU.*$";
    }
}
