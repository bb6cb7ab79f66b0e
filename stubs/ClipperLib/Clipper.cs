// A stand-in for the Clipper 6 polygon library (ClipperLib): the calls LevelBase makes, handed on
// to the Clipper2 package. Subject and clip must use the same fill type.
using System;
using System.Collections.Generic;
using Clipper2Lib;

namespace ClipperLib
{
    public struct IntPoint
    {
        public long X;
        public long Y;

        public IntPoint(long X, long Y)
        {
            this.X = X;
            this.Y = Y;
        }
    }

    public enum PolyType
    {
        ptSubject,
        ptClip
    }

    public enum ClipType
    {
        ctIntersection,
        ctUnion,
        ctDifference,
        ctXor
    }

    public enum PolyFillType
    {
        pftEvenOdd,
        pftNonZero,
        pftPositive,
        pftNegative
    }

    public class Clipper
    {
        readonly Paths64 subjects = new Paths64();
        readonly Paths64 openSubjects = new Paths64();
        readonly Paths64 clips = new Paths64();

        // Outer paths have positive area (counter-clockwise when y points up) unless this is set.
        public bool ReverseSolution { get; set; }

        public void Clear()
        {
            subjects.Clear();
            openSubjects.Clear();
            clips.Clear();
        }

        public bool AddPaths(List<List<IntPoint>> paths, PolyType polyType, bool closed)
        {
            if (!closed && polyType == PolyType.ptClip)
            {
                throw new ArgumentException("AddPaths: open paths must be subjects.");
            }
            Paths64 target = polyType == PolyType.ptClip ? clips : closed ? subjects : openSubjects;
            foreach (List<IntPoint> path in paths)
            {
                Path64 converted = new Path64(path.Count);
                foreach (IntPoint point in path)
                {
                    converted.Add(new Point64(point.X, point.Y));
                }
                target.Add(converted);
            }
            return paths.Count > 0;
        }

        // Closed results first, then any open ones; collinear points are removed, as Clipper 6 does.
        public bool Execute(ClipType clipType, List<List<IntPoint>> solution, PolyFillType subjFillType, PolyFillType clipFillType)
        {
            if (subjFillType != clipFillType)
            {
                throw new NotSupportedException("Execute: subject and clip fill types must be the same.");
            }
            Clipper64 clipper = new Clipper64();
            clipper.PreserveCollinear = false;
            clipper.AddSubject(subjects);
            clipper.AddOpenSubject(openSubjects);
            clipper.AddClip(clips);
            Paths64 closed = new Paths64();
            Paths64 open = new Paths64();
            bool succeeded = clipper.Execute(ToClipType(clipType), ToFillRule(subjFillType), closed, open);
            solution.Clear();
            foreach (Path64 path in closed)
            {
                solution.Add(ToIntPoints(path, ReverseSolution));
            }
            foreach (Path64 path in open)
            {
                solution.Add(ToIntPoints(path, false));
            }
            return succeeded;
        }

        static List<IntPoint> ToIntPoints(Path64 path, bool reverse)
        {
            List<IntPoint> points = new List<IntPoint>(path.Count);
            foreach (Point64 point in path)
            {
                points.Add(new IntPoint(point.X, point.Y));
            }
            if (reverse)
            {
                points.Reverse();
            }
            return points;
        }

        static Clipper2Lib.ClipType ToClipType(ClipType clipType)
        {
            switch (clipType)
            {
                case ClipType.ctUnion:
                    return Clipper2Lib.ClipType.Union;
                case ClipType.ctDifference:
                    return Clipper2Lib.ClipType.Difference;
                case ClipType.ctXor:
                    return Clipper2Lib.ClipType.Xor;
                default:
                    return Clipper2Lib.ClipType.Intersection;
            }
        }

        static FillRule ToFillRule(PolyFillType fillType)
        {
            switch (fillType)
            {
                case PolyFillType.pftNonZero:
                    return FillRule.NonZero;
                case PolyFillType.pftPositive:
                    return FillRule.Positive;
                case PolyFillType.pftNegative:
                    return FillRule.Negative;
                default:
                    return FillRule.EvenOdd;
            }
        }
    }
}
