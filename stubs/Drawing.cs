// Stand-in for the drawing database of AutoCAD (Autodesk.AutoCAD.Interop.Common): its layers,
// linetypes, styles, selection sets and the ObjectDBX document, which only an installed AutoCAD
// provides. It is not AutoCAD and writes no DWG: a drawing file here is plain text, one linetype,
// layer, block or entity a line, that a document and an AxDbDocument can both open again. Only the
// members the library calls are present.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Autodesk.AutoCAD.Interop;

namespace Autodesk.AutoCAD.Interop.Common
{
    /// <summary>What a document and an AxDbDocument hold, and its file.</summary>
    internal class Database
    {
        internal readonly AcadDocument Document;
        internal readonly AcadBlocks Blocks = new AcadBlocks();
        internal readonly AcadModelSpace ModelSpace;
        internal readonly AcadLayers Layers = new AcadLayers();
        internal readonly AcadLineTypes Linetypes = new AcadLineTypes();
        internal string CurrentLayer = "0";

        internal Database(AcadDocument document)
        {
            Document = document;
            Blocks.Db = Layers.Db = this;
            ModelSpace = new AcadModelSpace { Db = this, name = "*Model_Space", Origin = new double[3] };
            Blocks.List.Add(ModelSpace);
            Blocks.Add(new double[3], "*Paper_Space");
            Layers.Add("0");
            foreach (string name in new[] { "ByBlock", "ByLayer", "Continuous" })
                Linetypes.List.Add(new AcadLineType { Name = name });
        }

        static string Points(AcadEntity e)
        {
            return string.Join(";", e.Pts.Select(p => string.Join(",", p.Select(AcadEntity.D))));
        }

        internal void Write(string path)
        {
            var lines = Linetypes.List.Select(t => new[] { "LTYPE", t.Name })
                .Concat(Layers.List.Select(l => new[] { "LAYER", l.Name, ((int)l.color).ToString(), l.Linetype }))
                .Concat(Blocks.List.SelectMany(b => new[] { new[] { "BLOCK", b.Name, string.Join(",", ((double[])b.Origin).Select(AcadEntity.D)) } }
                    .Concat(b.Items.Select(e => new[] { e.ObjectName, e.Layer, ((int)e.color).ToString(), e.Linetype, AcadEntity.D(e.LinetypeScale), Points(e) }
                        .Concat(e.Fields()).ToArray()))));
            File.WriteAllLines(path, lines.Select(f => string.Join("\t", f.Select(Uri.EscapeDataString))));
        }

        internal void Read(string path)
        {
            if (!File.Exists(path))
                throw new COMException("Cannot open drawing file: " + path);
            AcadBlock block = null;
            foreach (string line in File.ReadAllLines(path))
            {
                string[] f = line.Split('\t').Select(Uri.UnescapeDataString).ToArray();
                if (f[0] == "LTYPE" && Linetypes.Find(f[1]) == null)
                    Linetypes.List.Add(new AcadLineType { Name = f[1] });
                else if (f[0] == "LAYER")
                {
                    AcadLayer layer = Layers.Add(f[1]);
                    layer.color = (AcColor)int.Parse(f[2]);
                    layer.Linetype = f[3];
                }
                else if (f[0] == "BLOCK")
                    block = Blocks.Add(f[2].Split(',').Select(AcadEntity.D).ToArray(), f[1]);
                else if (f[0] != "LTYPE")
                {
                    AcadEntity e = AcadEntity.Kinds[f[0]]();
                    e.Db = this;
                    e.Owner = block;
                    e.Layer = f[1];
                    e.color = (ACAD_COLOR)int.Parse(f[2]);
                    e.Linetype = f[3];
                    e.LinetypeScale = AcadEntity.D(f[4]);
                    e.Pts = f[5].Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(p => p.Split(',').Select(AcadEntity.D).ToArray()).ToList();
                    e.Fields(f.Skip(6).ToArray());
                    block.Items.Add(e);
                }
            }
        }
    }

    /// <summary>A drawing opened without showing it, as a block library.</summary>
    public class AxDbDocument
    {
        internal Database Db = new Database(null);

        public AcadBlocks Blocks { get { return Db.Blocks; } }

        public void Open(string FileName)
        {
            var db = new Database(null);
            db.Read(FileName);
            Db = db;
        }

        public void SaveAs(string FileName) { Db.Write(FileName); }

        /// <summary>Copies block definitions into the blocks of another drawing; a name the target
        /// already holds keeps its definition there.</summary>
        public object CopyObjects(object Objects, object Owner, object IdPairs)
        {
            // IdPairs is ignored here, whereas AutoCAD fills it with pairs of source and copied
            // object ids.
            var target = (AcadBlocks)Owner;
            return ((IEnumerable)Objects).Cast<AcadBlock>().Select(b =>
            {
                AcadBlock copy = target.Find(b.Name);
                if (copy == null)
                {
                    copy = target.Add(b.Origin, b.Name);
                    foreach (AcadEntity e in b.Items)
                        e.CopyTo(copy);
                }
                return (object)copy;
            }).ToArray();
        }
    }

    public class AcadLayers
    {
        internal readonly List<AcadLayer> List = new List<AcadLayer>();
        internal Database Db;

        public int Count { get { return List.Count; } }

        /// <summary>By position or by name; an unknown name throws.</summary>
        public AcadLayer Item(object index)
        {
            string name = index as string;
            if (name == null)
                return List[Convert.ToInt32(index)];
            AcadLayer layer = List.FirstOrDefault(l => string.Equals(l.Name, name, StringComparison.OrdinalIgnoreCase));
            if (layer == null)
                throw new COMException("Key not found: " + name);
            return layer;
        }

        /// <summary>Returns the layer already holding that name, else a new one.</summary>
        public AcadLayer Add(string Name)
        {
            AcadLayer layer = List.FirstOrDefault(l => string.Equals(l.Name, Name, StringComparison.OrdinalIgnoreCase));
            if (layer == null)
                List.Add(layer = new AcadLayer(Db, Name));
            return layer;
        }
    }

    public class AcadLayer
    {
        readonly Database db;
        string linetype = "Continuous";

        internal AcadLayer(Database db, string name)
        {
            this.db = db;
            Name = name;
            color = AcColor.acWhite;
            Lineweight = -3;
            TrueColor = new AcadAcCmColor { ColorIndex = AcColor.acWhite };
            Material = "Global";
        }

        public string Name { get; private set; }
        public AcColor color { get; set; }
        public int Lineweight { get; set; }
        /// <summary>
        /// TrueColor and color are separate values here, so setting one leaves the other as it was;
        /// in AutoCAD they are one color seen two ways.
        /// </summary>
        public AcadAcCmColor TrueColor { get; set; }
        public string Material { get; set; }

        /// <summary>Throws for a linetype the drawing has not loaded.</summary>
        public string Linetype
        {
            get { return linetype; }
            set { linetype = db.Linetypes.Item(value).Name; }
        }
    }

    public class AcadLineTypes
    {
        internal readonly List<AcadLineType> List = new List<AcadLineType>();

        public int Count { get { return List.Count; } }

        public AcadLineType Item(object index)
        {
            string name = index as string;
            if (name == null)
                return List[Convert.ToInt32(index)];
            AcadLineType type = Find(name);
            if (type == null)
                throw new COMException("Key not found: " + name);
            return type;
        }

        internal AcadLineType Find(string name)
        {
            return List.FirstOrDefault(t => string.Equals(t.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>Loads a linetype defined in a .lin file, where a line "*NAME,description" starts
        /// each definition; a file name without a folder is looked for in the calling program's folder. A name
        /// already loaded, or one the file lacks, throws.</summary>
        public void Load(string Name, string FileName)
        {
            if (Find(Name) != null)
                throw new COMException("Duplicate record name: " + Name);
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, FileName);
            string header = File.ReadAllLines(path).FirstOrDefault(l => l.StartsWith("*") && string.Equals(l.Substring(1).Split(',')[0].Trim(), Name, StringComparison.OrdinalIgnoreCase));
            if (header == null)
                throw new COMException("Linetype " + Name + " not found in " + FileName);
            List.Add(new AcadLineType { Name = header.Substring(1).Split(',')[0].Trim() });
        }
    }

    public class AcadLineType
    {
        internal AcadLineType() { }
        public string Name { get; internal set; }
    }

    public class AcadTextStyle
    {
        internal string Typeface = "";

        internal AcadTextStyle() { Name = "Standard"; }
        public string Name { get; private set; }

        /// <summary>
        /// Only the typeface is kept; Bold, Italic, Charset and PitchAndFamily are dropped, where
        /// AutoCAD applies them to the style.
        /// </summary>
        public void SetFont(string Typeface, bool Bold, bool Italic, int Charset, int PitchAndFamily) { this.Typeface = Typeface; }
    }

    /// <summary>The named coordinate systems; a new drawing has none, and Item throws for an index past the end.</summary>
    public class AcadUCSs
    {
        readonly List<AcadUCS> list = new List<AcadUCS>();
        internal AcadUCSs() { }
        public int Count { get { return list.Count; } }
        public AcadUCS Item(object index) { return list[Convert.ToInt32(index)]; }
    }

    public class AcadUCS
    {
        internal AcadUCS() { }
    }

    public class AcadSelectionSets
    {
        readonly AcadDocument doc;
        readonly List<AcadSelectionSet> list = new List<AcadSelectionSet>();

        internal AcadSelectionSets(AcadDocument doc) { this.doc = doc; }

        public AcadSelectionSet Add(string Name)
        {
            if (list.Any(s => s.Name == Name))
                throw new COMException("Duplicate selection set: " + Name);
            var set = new AcadSelectionSet(doc) { Name = Name };
            list.Add(set);
            return set;
        }

        /// <summary>
        /// Only a name finds a set here; an integer index fails the string cast, while AutoCAD also
        /// accepts a position.
        /// </summary>
        public AcadSelectionSet Item(object Index)
        {
            AcadSelectionSet set = list.FirstOrDefault(s => s.Name == (string)Index);
            if (set == null)
                throw new COMException("Key not found: " + Index);
            return set;
        }
    }

    public class AcadSelectionSet
    {
        readonly AcadDocument doc;
        readonly List<AcadEntity> items = new List<AcadEntity>();

        internal AcadSelectionSet(AcadDocument doc) { this.doc = doc; }

        public string Name { get; internal set; }
        public int Count { get { return items.Count; } }
        public AcadEntity Item(object index) { return items[Convert.ToInt32(index)]; }
        public void Clear() { items.Clear(); }

        /// <summary>Adds the model-space entities with a point at Point; filter code 0 takes an
        /// object name, or * for any.</summary>
        public void SelectAtPoint(object Point, object FilterType, object FilterData)
        {
            double[] at = (double[])Point;
            short[] codes = (short[])FilterType;
            object[] values = (object[])FilterData;
            // Only an entity with a stored point within 1e-9 of Point is taken, so a pick on the
            // middle of a line or on a circle's rim finds nothing, where AutoCAD picks whatever
            // passes through the point; filter codes other than 0 accept every entity here.
            items.AddRange(doc.ModelSpace.Items.Where(e => !items.Contains(e)
                && e.Pts.Any(p => Math.Abs(p[0] - at[0]) + Math.Abs(p[1] - at[1]) + Math.Abs(p[2] - at[2]) < 1e-9)
                && codes.Select((c, i) => c != 0 || (string)values[i] == "*" || (string)values[i] == e.ObjectName).All(ok => ok)));
        }
    }
}
