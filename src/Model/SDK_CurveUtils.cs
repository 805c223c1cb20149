using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;

namespace Fi2NG.Model
{
    /// <summary>
    /// Orders boundary curves into one contiguous chain.
    /// </summary>
    public static class SDK_CurveUtils
    {
        /// <summary>
        /// The segments' curves ordered end to start from the first segment on, each next curve
        /// being one whose start or end meets the chain's end (reversed when its end meets). When
        /// no curve left meets the chain's end, the remaining curves either throw
        /// (throwIfNotContiguous) or are left out, so the chain may then stay open.
        /// </summary>
        public static IList<Curve> GetContiguousCurvesFromSelectedCurveElements(Document doc, IList<BoundarySegment> boundarySegments, bool throwIfNotContiguous)
        {
            double tolerance = doc.Application.ShortCurveTolerance;
            List<Curve> remaining = new List<Curve>();
            foreach (BoundarySegment segment in boundarySegments)
            {
                remaining.Add(segment.GetCurve());
            }

            List<Curve> chain = new List<Curve>();
            chain.Add(remaining[0]);
            remaining.RemoveAt(0);
            while (remaining.Count > 0)
            {
                XYZ end = chain[chain.Count - 1].GetEndPoint(1);
                Curve next = null;
                foreach (Curve curve in remaining)
                {
                    if (curve.GetEndPoint(0).DistanceTo(end) < tolerance || curve.GetEndPoint(1).DistanceTo(end) < tolerance)
                    {
                        next = curve;
                        break;
                    }
                }
                if (next == null)
                {
                    if (throwIfNotContiguous)
                    {
                        throw new InvalidOperationException("The boundary curves are not contiguous.");
                    }
                    break;
                }
                remaining.Remove(next);
                chain.Add(next.GetEndPoint(0).DistanceTo(end) < tolerance ? next : next.CreateReversed());
            }
            return chain;
        }
    }
}
