// Stand-in for HALCON's .NET library: HObject, written from this project's calls only.
using System;
using System.Collections.Generic;
using Pixels = System.Collections.Generic.SortedSet<(int Row, int Column)>;

namespace HalconDotNet
{
    /// <summary>
    /// Zero or more regions, each a set of pixels (row, column).
    /// </summary>
    public class HObject : IDisposable
    {
        internal List<Pixels> Regions;

        public HObject()
        {
        }

        internal HObject(List<Pixels> regions)
        {
            Regions = regions;
        }

        /// <summary>
        /// The number of regions held.
        /// </summary>
        public int CountObj()
        {
            return Regions == null ? 0 : Regions.Count;
        }

        /// <summary>
        /// One region as a new object, counting from 1.
        /// </summary>
        public HObject this[int index]
        {
            get { return new HObject(new List<Pixels> { Regions[index - 1] }); }
        }

        public bool IsInitialized()
        {
            return Regions != null;
        }

        public void Dispose()
        {
            Regions = null;
        }
    }
}
