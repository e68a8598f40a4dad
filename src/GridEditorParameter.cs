namespace MeshProcess
{
    /// <summary>
    /// Brush and contour settings of the structural editor; the contour values and the Z range are
    /// read back from the editor after a grid is opened or changed.
    /// </summary>
    public class GridEditorParameter
    {
        /// <summary>
        /// Brush radius in screen pixels.
        /// </summary>
        public double OperatorRadius { get; set; } = 40;

        /// <summary>
        /// Brush strength as a percentage.
        /// </summary>
        public float Strength { get; set; } = 50f;

        public GridComputeType ComputeType { get; set; } = GridComputeType.方式一;

        /// <summary>
        /// Nodes within this distance of a well keep their Z under the brushes.
        /// </summary>
        public double WellRadius { get; set; } = 0;

        public double ContourSpace { get; set; }

        public int MarkStep { get; set; }

        public double ContourMinValue { get; set; }

        public double ContourMaxValue { get; set; }

        public double ZMin { get; set; }

        public double ZMax { get; set; }
    }

    /// <summary>
    /// Brush settings of the facies editor.
    /// </summary>
    public class KedGridEditorParameter
    {
        public double OperatorRadius { get; set; } = 40;

        public float Strength { get; set; } = 2f;
    }
}
