// Stand-in for HALCON's .NET library: HTuple, written from this project's calls only.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace HalconDotNet
{
    /// <summary>
    /// An ordered list of int, double or string values.
    /// </summary>
    public class HTuple
    {
        internal readonly List<object> Values;

        internal HTuple(IEnumerable<object> values)
        {
            Values = values.ToList();
        }

        public HTuple(int value) : this(new object[] { value })
        {
        }

        public HTuple(double value) : this(new object[] { value })
        {
        }

        public HTuple(string value) : this(new object[] { value })
        {
        }

        public static implicit operator HTuple(int value)
        {
            return new HTuple(value);
        }

        public static implicit operator HTuple(double value)
        {
            return new HTuple(value);
        }

        public static implicit operator HTuple(string value)
        {
            return new HTuple(value);
        }

        /// <summary>
        /// The first value as a double.
        /// </summary>
        public double D
        {
            get { return Convert.ToDouble(Values[0], CultureInfo.InvariantCulture); }
        }

        /// <summary>
        /// The first value as a string.
        /// </summary>
        public string S
        {
            get { return Convert.ToString(Values[0], CultureInfo.InvariantCulture); }
        }

        /// <summary>
        /// Each value cut to an integer.
        /// </summary>
        public HTuple TupleInt()
        {
            return new HTuple(Values.Select(a => (object)(int)Math.Truncate(Convert.ToDouble(a, CultureInfo.InvariantCulture))));
        }

        /// <summary>
        /// Element-wise product; a single value is applied to every value of the other tuple.
        /// </summary>
        public static HTuple operator *(HTuple a, HTuple b)
        {
            int count = a.Values.Count == 1 ? b.Values.Count : b.Values.Count == 1 ? a.Values.Count : Math.Min(a.Values.Count, b.Values.Count);
            var result = new List<object>();
            for (int i = 0; i < count; i++)
            {
                object x = a.Values[a.Values.Count == 1 ? 0 : i];
                object y = b.Values[b.Values.Count == 1 ? 0 : i];
                result.Add(x is int && y is int ? (object)((int)x * (int)y) : Convert.ToDouble(x, CultureInfo.InvariantCulture) * Convert.ToDouble(y, CultureInfo.InvariantCulture));
            }
            return new HTuple(result);
        }

        /// <summary>
        /// A single value as itself, several as [a,b,...].
        /// </summary>
        public override string ToString()
        {
            var texts = Values.Select(a => Convert.ToString(a, CultureInfo.InvariantCulture));
            return Values.Count == 1 ? texts.First() : "[" + string.Join(",", texts) + "]";
        }
    }
}
