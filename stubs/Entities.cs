// Stand-in for AutoCAD's COM entity types (Autodesk.AutoCAD.Interop.Common), which only a running
// AutoCAD provides. It is not AutoCAD: entities keep their points in memory, and Move, Rotate,
// Mirror, ScaleEntity, Copy and the arrays do the geometry on them, so the library's own code runs
// here unchanged. Only the members the library calls are present.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using Autodesk.AutoCAD.Interop;

namespace Autodesk.AutoCAD.Interop.Common
{
    public enum ACAD_COLOR { acByLayer = 256 }
    public enum AcColor { acRed = 1, acGreen = 3, acWhite = 7 }
    public enum AcDimLUnits { acDimLFractional = 5 }
    public enum AcDimPrecision { acDimPrecisionZero = 0 }

    public interface IAcadObject { }

    public class AcadObject : IAcadObject
    {
        static long lastId;
        internal Database Db;

        internal AcadObject(string objectName)
        {
            ObjectName = objectName;
            NewId();
        }

        public long ObjectID { get; private set; }
        public string ObjectName { get; private set; }
        public AcadDocument Document { get { return Db.Document; } }

        internal void NewId()
        {
            ObjectID = Interlocked.Increment(ref lastId);
        }

        public virtual void Delete() { }
    }

    public class AcadAcCmColor
    {
        public AcColor ColorIndex { get; set; }
    }

    /// <summary>
    /// Maps points as To + Scale * Rotation * (Flip ? mirror in x axis : 1) * (p - From), and turns
    /// angles and lengths with them.
    /// </summary>
    internal class Xf
    {
        internal double[] From = new double[3], To = new double[3];
        internal double Scale = 1, Angle;
        internal bool Flip;

        internal static Xf Move(double[] from, double[] to) { return new Xf { From = from, To = to }; }
        internal static Xf Turn(double[] at, double angle) { return new Xf { From = at, To = at, Angle = angle }; }
        internal static Xf Grow(double[] at, double scale) { return new Xf { From = at, To = at, Scale = scale }; }

        internal double[] Map(double[] p)
        {
            double x = p[0] - From[0], y = p[1] - From[1];
            if (Flip) y = -y;
            double c = Math.Cos(Angle), s = Math.Sin(Angle);
            return new[] { To[0] + Scale * (c * x - s * y), To[1] + Scale * (s * x + c * y), To[2] + Scale * (p[2] - From[2]) };
        }

        internal double MapAngle(double a) { return Angle + (Flip ? -a : a); }
    }

    public abstract class AcadEntity : AcadObject
    {
        internal AcadBlock Owner;
        internal List<double[]> Pts = new List<double[]>();
        string linetype = "ByLayer";

        internal AcadEntity(string objectName) : base(objectName)
        {
            color = ACAD_COLOR.acByLayer;
            Layer = "0";
            LinetypeScale = 1;
            Lineweight = -1;
            Material = "ByLayer";
            TrueColor = new AcadAcCmColor();
        }

        public ACAD_COLOR color { get; set; }
        /// <summary>
        /// Any name is accepted here, even a layer the drawing lacks, where AutoCAD throws for an
        /// unknown layer.
        /// </summary>
        public string Layer { get; set; }
        public double LinetypeScale { get; set; }
        public int Lineweight { get; set; }
        public string Material { get; set; }
        /// <summary>
        /// Kept apart from color: a new entity has TrueColor.ColorIndex 0 beside color acByLayer,
        /// and changing one leaves the other, whereas AutoCAD shows one color through both.
        /// </summary>
        public AcadAcCmColor TrueColor { get; set; }
        public string EntityName { get { return ObjectName; } }

        /// <summary>Throws, as AutoCAD does, for a linetype the drawing has not loaded.</summary>
        public string Linetype
        {
            get { return linetype; }
            set { Db.Linetypes.Item(value); linetype = value; }
        }

        /// <summary>There is no screen to redraw.</summary>
        public void Update() { }

        public override void Delete() { Owner.Items.Remove(this); }

        public void Move(object fromPoint, object toPoint) { Apply(Xf.Move((double[])fromPoint, (double[])toPoint)); }
        public void Rotate(object basePoint, double angle) { Apply(Xf.Turn((double[])basePoint, angle)); }
        public void ScaleEntity(object basePoint, double scaleFactor) { Apply(Xf.Grow((double[])basePoint, scaleFactor)); }
        public object Copy() { return CopyTo(Owner); }

        public object Mirror(object point1, object point2)
        {
            double[] a = (double[])point1, b = (double[])point2;
            AcadEntity copy = CopyTo(Owner);
            copy.Apply(new Xf { From = a, To = a, Flip = true, Angle = 2 * Math.Atan2(b[1] - a[1], b[0] - a[0]) });
            return copy;
        }

        /// <summary>Copies the entity round center; a full turn or more is shared among all the
        /// items, a smaller fill angle spans from the first item to the last.</summary>
        public object ArrayPolar(int numberOfObjects, double angleToFill, object centerPoint)
        {
            double step = angleToFill / (Math.Abs(angleToFill) >= 2 * Math.PI ? numberOfObjects : numberOfObjects - 1);
            var copies = new List<object>();
            for (int i = 1; i < numberOfObjects; i++)
            {
                AcadEntity copy = CopyTo(Owner);
                copy.Apply(Xf.Turn((double[])centerPoint, i * step));
                copies.Add(copy);
            }
            return copies.ToArray();
        }

        public object ArrayRectangular(int numberOfRows, int numberOfColumns, int numberOfLevels, double distBetweenRows, double distBetweenCols, double distBetweenLevels)
        {
            var copies = new List<object>();
            for (int r = 0; r < numberOfRows; r++)
                for (int c = 0; c < numberOfColumns; c++)
                    for (int l = 0; l < numberOfLevels; l++)
                    {
                        if (r + c + l == 0) continue;
                        AcadEntity copy = CopyTo(Owner);
                        copy.Apply(Xf.Move(new double[3], new[] { c * distBetweenCols, r * distBetweenRows, l * distBetweenLevels }));
                        copies.Add(copy);
                    }
            return copies.ToArray();
        }

        internal virtual AcadEntity CopyTo(AcadBlock owner)
        {
            var copy = (AcadEntity)MemberwiseClone();
            copy.NewId();
            copy.Pts = Pts.Select(p => (double[])p.Clone()).ToList();
            copy.TrueColor = new AcadAcCmColor { ColorIndex = TrueColor.ColorIndex };
            copy.Owner = owner;
            copy.Db = owner.Db;
            owner.Items.Add(copy);
            return copy;
        }

        internal void Apply(Xf xf)
        {
            Pts = Pts.Select(xf.Map).ToList();
            Adjust(xf);
        }

        /// <summary>Turns or scales what is not a point: radii, heights, angles.</summary>
        internal virtual void Adjust(Xf xf) { }

        internal object Point(int i) { return Pts[i].Clone(); }
        internal void Point(int i, object value) { Pts[i] = ((double[])value).Take(3).ToArray(); }

        /// <summary>The values beyond the points that a drawing file keeps, in a fixed order.</summary>
        internal virtual string[] Fields() { return new string[0]; }
        internal virtual void Fields(string[] f) { }

        internal static string D(double d) { return d.ToString("R", CultureInfo.InvariantCulture); }
        internal static double D(string s) { return double.Parse(s, CultureInfo.InvariantCulture); }

        internal static readonly Dictionary<string, Func<AcadEntity>> Kinds = new Dictionary<string, Func<AcadEntity>>
        {
            { "AcDbLine", () => new AcadLine() }, { "AcDbCircle", () => new AcadCircle() },
            { "AcDbArc", () => new AcadArc() }, { "AcDb2dPolyline", () => new AcadPolyline() },
            { "AcDbMline", () => new AcadMLine() }, { "AcDbText", () => new AcadText() },
            { "AcDbMText", () => new AcadMText() }, { "AcDbAlignedDimension", () => new AcadDimAligned() },
            { "AcDbBlockReference", () => new AcadBlockReference() }, { "AcDbTable", () => new AcadTable() },
        };
    }

    public class AcadLine : AcadEntity
    {
        internal AcadLine() : base("AcDbLine") { }
        public object StartPoint { get { return Point(0); } set { Point(0, value); } }
        public object EndPoint { get { return Point(1); } set { Point(1, value); } }
    }

    public class AcadCircle : AcadEntity
    {
        internal AcadCircle() : base("AcDbCircle") { }
        public object Center { get { return Point(0); } set { Point(0, value); } }
        public double Radius { get; set; }
        internal override void Adjust(Xf xf) { Radius *= Math.Abs(xf.Scale); }
        internal override string[] Fields() { return new[] { D(Radius) }; }
        internal override void Fields(string[] f) { Radius = D(f[0]); }
    }

    public class AcadArc : AcadEntity
    {
        internal AcadArc() : base("AcDbArc") { }
        public object Center { get { return Point(0); } set { Point(0, value); } }
        public double Radius { get; set; }
        public double StartAngle { get; set; }
        public double EndAngle { get; set; }

        internal override void Adjust(Xf xf)
        {
            Radius *= Math.Abs(xf.Scale);
            double start = xf.MapAngle(StartAngle), end = xf.MapAngle(EndAngle);
            StartAngle = xf.Flip ? end : start;
            EndAngle = xf.Flip ? start : end;
        }

        internal override string[] Fields() { return new[] { D(Radius), D(StartAngle), D(EndAngle) }; }
        internal override void Fields(string[] f) { Radius = D(f[0]); StartAngle = D(f[1]); EndAngle = D(f[2]); }
    }

    public class AcadPolyline : AcadEntity
    {
        internal AcadPolyline() : base("AcDb2dPolyline") { }
        public object Coordinates { get { return Pts.SelectMany(p => p).ToArray(); } set { Pts = Vertices(value); } }

        internal static List<double[]> Vertices(object flat)
        {
            double[] xyz = (double[])flat;
            return Enumerable.Range(0, xyz.Length / 3).Select(i => xyz.Skip(3 * i).Take(3).ToArray()).ToList();
        }
    }

    public class AcadMLine : AcadEntity
    {
        internal AcadMLine() : base("AcDbMline") { MLineScale = 1; }
        public object Coordinates { get { return Pts.SelectMany(p => p).ToArray(); } set { Pts = AcadPolyline.Vertices(value); } }
        public double MLineScale { get; set; }
        internal override string[] Fields() { return new[] { D(MLineScale) }; }
        internal override void Fields(string[] f) { MLineScale = D(f[0]); }
    }

    public class AcadText : AcadEntity
    {
        internal AcadText() : base("AcDbText") { }
        public object InsertionPoint { get { return Point(0); } set { Point(0, value); } }
        public string TextString { get; set; }
        public double Height { get; set; }
        public double Rotation { get; set; }
        internal override void Adjust(Xf xf) { Height *= Math.Abs(xf.Scale); Rotation = xf.MapAngle(Rotation); }
        internal override string[] Fields() { return new[] { TextString, D(Height), D(Rotation) }; }
        internal override void Fields(string[] f) { TextString = f[0]; Height = D(f[1]); Rotation = D(f[2]); }
    }

    public class AcadMText : AcadEntity
    {
        internal AcadMText() : base("AcDbMText") { }
        public string TextString { get; set; }
        public double Height { get; set; }
        public double Width { get; set; }
        internal override void Adjust(Xf xf) { Height *= Math.Abs(xf.Scale); Width *= Math.Abs(xf.Scale); }
        internal override string[] Fields() { return new[] { TextString, D(Height), D(Width) }; }
        internal override void Fields(string[] f) { TextString = f[0]; Height = D(f[1]); Width = D(f[2]); }
    }

    /// <summary>Points: the two measured points, then the text position.</summary>
    public class AcadDimAligned : AcadEntity
    {
        internal AcadDimAligned() : base("AcDbAlignedDimension")
        {
            TextHeight = 2.5;
            ArrowheadSize = 2.5;
            TextStyle = "Standard";
        }

        public object TextPosition { get { return Point(2); } }
        public double TextHeight { get; set; }
        public double ArrowheadSize { get; set; }
        public AcDimLUnits UnitsFormat { get; set; }
        public AcDimPrecision PrimaryUnitsPrecision { get; set; }
        public string TextStyle { get; set; }

        internal override string[] Fields()
        {
            return new[] { D(TextHeight), D(ArrowheadSize), ((int)UnitsFormat).ToString(), ((int)PrimaryUnitsPrecision).ToString(), TextStyle };
        }

        internal override void Fields(string[] f)
        {
            TextHeight = D(f[0]);
            ArrowheadSize = D(f[1]);
            UnitsFormat = (AcDimLUnits)int.Parse(f[2]);
            PrimaryUnitsPrecision = (AcDimPrecision)int.Parse(f[3]);
            TextStyle = f[4];
        }
    }

    /// <summary>A placed block definition, found by Name in the drawing's blocks.</summary>
    public class AcadBlockReference : AcadEntity
    {
        internal AcadBlockReference() : base("AcDbBlockReference") { }
        internal string Name;
        internal double XScale = 1, YScale = 1, ZScale = 1, Rotation;

        public object InsertionPoint { get { return Point(0); } set { Point(0, value); } }

        internal override void Adjust(Xf xf)
        {
            Rotation = xf.MapAngle(Rotation);
            XScale *= xf.Scale;
            YScale *= xf.Flip ? -xf.Scale : xf.Scale;
            ZScale *= xf.Scale;
        }

        /// <summary>Adds copies of the definition's entities, placed as the reference shows them,
        /// to the space that holds the reference, which stays.</summary>
        public object[] Explode()
        {
            AcadBlock block = Db.Blocks.Item(Name);
            // Scale is XScale alone, and YScale counts only through a flip when its sign differs
            // from XScale's; ZScale is unused. A block placed with unequal scales therefore
            // explodes at XScale in every direction, unlike AutoCAD.
            var xf = new Xf { From = (double[])block.Origin, To = Pts[0], Scale = XScale, Angle = Rotation, Flip = XScale * YScale < 0 };
            return block.Items.ToList().Select(e =>
            {
                AcadEntity copy = e.CopyTo(Owner);
                copy.Apply(xf);
                return (object)copy;
            }).ToArray();
        }

        internal override string[] Fields() { return new[] { Name, D(XScale), D(YScale), D(ZScale), D(Rotation) }; }

        internal override void Fields(string[] f)
        {
            Name = f[0];
            XScale = D(f[1]);
            YScale = D(f[2]);
            ZScale = D(f[3]);
            Rotation = D(f[4]);
        }
    }
}
