/*
 * A serializable record of one probe's outcome holds the prober type's name, a condition and a
 * result text. The exception overloads format the exception into that text. The overload without a
 * condition marks the result as Error. A protected parameterless constructor and settable
 * properties let serializers rebuild the object.
 */
using System;
using WelleTec.Tools.Text;

namespace WelleTec.Tools.Service.ProbeService
{
    [Serializable]
    public class ProbeResult
    {
        private string prober;
        private ProbeResultCondition condition;
        private string result;

        public ProbeResult(Type prober, ProbeResultCondition condition, string result)
        {
            // Stores the type's string form rather than the Type, so a null prober throws here.
            this.Prober = prober.ToString();
            this.Condition = condition;
            this.Result = result;
        }

        public ProbeResult(Type prober, ProbeResultCondition condition, Exception result)
            : this(prober, condition, Strings.FormatException(result))
        { }

        public ProbeResult(Type prober, Exception result)
            : this(prober, ProbeResultCondition.Error, Strings.FormatException(result))
        { }

        protected ProbeResult()
        { }

        public string Prober
        {
            get { return this.prober; }
            set { this.prober = value; }
        }

        public ProbeResultCondition Condition
        {
            get { return this.condition; }
            set { this.condition = value; }
        }

        public string Result
        {
            get { return this.result; }
            set { this.result = value; }
        }
    }
}
