// A stand-in for the Clipper 6 polygon library (ClipperLib): the calls LevelBase makes, handed on
// to the Clipper2 package.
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
        ctIntersection
    }

    public enum PolyFillType
    {
        pftEvenOdd
    }

    // Closed paths, intersection and even-odd fill only: the one way LevelBase uses it.
    public class Clipper
    {
        readonly Paths64 subjects = new Paths64();
        readonly Paths64 clips = new Paths64();

        // Outer paths have positive area (counter-clockwise when y points up) unless this is set.
        public bool ReverseSolution { get; set; }

        public void Clear()
        {
            subjects.Clear();
            clips.Clear();
        }

        public bool AddPaths(List<List<IntPoint>> paths, PolyType polyType, bool closed)
        {
            Paths64 target = polyType == PolyType.ptClip ? clips : subjects;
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

        // Collinear points are removed, as Clipper 6 does.
        public bool Execute(ClipType clipType, List<List<IntPoint>> solution, PolyFillType subjFillType, PolyFillType clipFillType)
        {
            Clipper64 clipper = new Clipper64();
            clipper.PreserveCollinear = false;
            clipper.AddSubject(subjects);
            clipper.AddClip(clips);
            Paths64 closed = new Paths64();
            bool succeeded = clipper.Execute(Clipper2Lib.ClipType.Intersection, FillRule.EvenOdd, closed);
            solution.Clear();
            foreach (Path64 path in closed)
            {
                List<IntPoint> points = new List<IntPoint>(path.Count);
                foreach (Point64 point in path)
                {
                    points.Add(new IntPoint(point.X, point.Y));
                }
                if (ReverseSolution)
                {
                    points.Reverse();
                }
                solution.Add(points);
            }
            return succeeded;
        }
    }
}
