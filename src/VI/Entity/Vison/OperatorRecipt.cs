using System.Collections.Generic;

namespace VI.Entity.Vison
{
    /// <summary>
    /// A defect that an inspection operator reports.
    /// </summary>
    public class VOperatorDefect
    {
    }

    /// <summary>
    /// The defects of the operators in the current recipe.
    /// </summary>
    public static class OperatorRecipt
    {
        public static List<VOperatorDefect> Defects { get; } = new List<VOperatorDefect>();
    }
}
