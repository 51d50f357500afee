namespace TacticsLib
{
    /// <summary>
    /// Generic holder for up to three arguments and a result; unset slots are null.
    /// </summary>
    public class GeneralArg
    {
        public object Arg1;
        public object Arg2;
        public object Arg3;
        public object Result;
        public GeneralArg(object aResult)
        {
            Arg1 = null;
            Arg2 = null;
            Arg3 = null;
            Result = aResult;
        }
        public GeneralArg(object aArg1, object aResult)
        {
            Arg1 = aArg1;
            Arg2 = null;
            Arg3 = null;
            Result = aResult;
        }
        public GeneralArg(object aArg1, object aArg2, object aResult)
        {
            Arg1 = aArg1;
            Arg2 = aArg2;
            Arg3 = null;
            Result = aResult;
        }
        public GeneralArg(object aArg1, object aArg2, object aArg3, object aResult)
        {
            Arg1 = aArg1;
            Arg2 = aArg2;
            Arg3 = aArg3;
            Result = aResult;
        }
        /// <summary>
        /// Reports only which slots are set, never their contents.
        /// </summary>
        public override string ToString()
        {
            string str1 = Arg1 != null ? "set" : "null";
            string str2 = Arg2 != null ? "set" : "null";
            string str3 = Arg3 != null ? "set" : "null";
            string str4 = Result != null ? "set" : "null";
            return ("Arg1=" + str1 + ", Arg2=" + str2 + ", Arg3=" + str3 + ", Result=" + str4);
        }
    }
}
