/*
 * Carries up to three untyped arguments and one result object between callers, with one
 * constructor for each argument count; arguments not given stay null. ToString reports only
 * whether each field is set, never its contents.
 */
namespace TacticsLib
{
    public class GeneralArg
    {
        /// <summary>
        /// Fields are public and typed as object, so a reader must cast each one to the type its
        /// producer stored.
        /// </summary>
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
        public override string ToString()
        {
            string arg1Text = Arg1 != null ? "set" : "null";
            string arg2Text = Arg2 != null ? "set" : "null";
            string arg3Text = Arg3 != null ? "set" : "null";
            string resultText = Result != null ? "set" : "null";
            return ("Arg1=" + arg1Text + ", Arg2=" + arg2Text + ", Arg3=" + arg3Text + ", Result=" + resultText);
        }
    }
}
