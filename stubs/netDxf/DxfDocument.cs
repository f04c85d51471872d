// Stand-in for netDxf (not served): reads an ASCII DXF (HEADER $ACADVER, BLOCKS, ENTITIES) into blocks and
// entities; LINE, 3DFACE, INSERT and 3D POLYLINE/VERTEX are kept, other entities are skipped.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using netDxf.Blocks;
using netDxf.Entities;
using netDxf.Header;
using netDxf.Tables;

namespace netDxf
{
    public class DrawingEntities
    {
        internal List<EntityObject> Items { get; } = new List<EntityObject>();

        /// <summary>
        /// Every entity of model space, in file order.
        /// </summary>
        public IEnumerable<EntityObject> All => Items;
    }

    public class DxfDocument
    {
        public DrawingEntities Entities { get; } = new DrawingEntities();

        public Dictionary<string, Block> Blocks { get; } = new Dictionary<string, Block>(StringComparer.OrdinalIgnoreCase);

        public DxfVersion Version { get; private set; }

        private readonly Block modelSpace = new Block("*Model_Space");
        private readonly Dictionary<string, Layer> layers = new Dictionary<string, Layer>(StringComparer.OrdinalIgnoreCase);
        private readonly List<Insert> inserts = new List<Insert>();

        public static DxfDocument Load(string file)
        {
            using (var stream = File.OpenRead(file))
            {
                return Load(stream);
            }
        }

        /// <summary>
        /// Reads the stream from its start; the stream stays open.
        /// </summary>
        public static DxfDocument Load(Stream stream)
        {
            // No version check is made, so an AC1009 (R12) file loads like any other; netDxf
            // itself only loads AutoCad2000 and later files.
            var doc = new DxfDocument();
            doc.Read(ReadPairs(stream));
            return doc;
        }

        /// <summary>
        /// Reads the $ACADVER of the HEADER section from the start of the stream.
        /// </summary>
        public static DxfVersion CheckDxfFileVersion(Stream stream)
        {
            var pairs = ReadPairs(stream);
            for (int i = 0; i < pairs.Count - 1; i++)
            {
                if (pairs[i].Code == 9 && pairs[i].Value == "$ACADVER")
                {
                    return ToVersion(pairs[i + 1].Value);
                }
            }
            return DxfVersion.Unknown;
        }

        private static DxfVersion ToVersion(string acadVer)
        {
            switch (acadVer)
            {
                case "AC1009": return DxfVersion.AutoCad12;
                case "AC1015": return DxfVersion.AutoCad2000;
                case "AC1018": return DxfVersion.AutoCad2004;
                case "AC1021": return DxfVersion.AutoCad2007;
                case "AC1024": return DxfVersion.AutoCad2010;
                case "AC1027": return DxfVersion.AutoCad2013;
                case "AC1032": return DxfVersion.AutoCad2018;
                default: return DxfVersion.Unknown;
            }
        }

        private struct Pair
        {
            public int Code;
            public string Value;
        }

        /// <summary>
        /// Only ASCII DXF is handled: the stream is read as text, one group-code line and then one
        /// value line, and a code line that is not an integer throws FormatException; netDxf also
        /// reads binary DXF.
        /// </summary>
        private static List<Pair> ReadPairs(Stream stream)
        {
            if (stream.CanSeek)
            {
                stream.Position = 0;
            }
            var pairs = new List<Pair>(1000);
            var reader = new StreamReader(stream, Encoding.UTF8, true, 4096);
            string codeLine;
            while ((codeLine = reader.ReadLine()) != null)
            {
                string value = reader.ReadLine();
                if (value == null)
                {
                    break;
                }
                if (!int.TryParse(codeLine.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out int code))
                {
                    throw new FormatException($"DXF group code expected, found '{codeLine}'.");
                }
                pairs.Add(new Pair { Code = code, Value = value.Trim() });
            }
            return pairs;
        }

        private void Read(List<Pair> pairs)
        {
            int i = 0;
            string section = null;
            Block currentBlock = null;
            while (i < pairs.Count)
            {
                var pair = pairs[i];
                if (pair.Code != 0)
                {
                    if (section == "HEADER" && pair.Code == 9 && pair.Value == "$ACADVER" && i + 1 < pairs.Count)
                    {
                        Version = ToVersion(pairs[i + 1].Value);
                    }
                    i++;
                    continue;
                }
                switch (pair.Value)
                {
                    case "SECTION":
                        section = (i + 1 < pairs.Count && pairs[i + 1].Code == 2) ? pairs[i + 1].Value : null;
                        i += 2;
                        continue;
                    case "ENDSEC":
                        section = null;
                        i++;
                        continue;
                    case "EOF":
                        i = pairs.Count;
                        continue;
                }
                if (section == "BLOCKS" && pair.Value == "BLOCK")
                {
                    var codes = ReadCodes(pairs, ref i);
                    string name = Get(codes, 2) ?? Get(codes, 3) ?? Guid.NewGuid().ToString();
                    currentBlock = new Block(name);
                    Blocks[name] = currentBlock;
                    continue;
                }
                if (section == "BLOCKS" && pair.Value == "ENDBLK")
                {
                    ReadCodes(pairs, ref i);
                    currentBlock = null;
                    continue;
                }
                if (section == "BLOCKS" || section == "ENTITIES")
                {
                    Block owner = section == "ENTITIES" ? modelSpace : currentBlock;
                    var entity = ReadEntity(pairs, ref i);
                    if (entity != null && owner != null)
                    {
                        entity.Owner = owner;
                        owner.Entities.Add(entity);
                        if (owner == modelSpace)
                        {
                            Entities.Items.Add(entity);
                        }
                    }
                    continue;
                }
                i++;
            }
            // Blocks may follow the inserts that name them, so names are resolved at the end.
            foreach (var insert in inserts)
            {
                if (Blocks.TryGetValue(insert.BlockName, out Block block))
                {
                    insert.Block = block;
                }
                else
                {
                    insert.Block = new Block(insert.BlockName);
                }
            }
        }

        /// <summary>
        /// Reads the group codes of one object, from its 0 code up to the next 0 code.
        /// </summary>
        private static List<Pair> ReadCodes(List<Pair> pairs, ref int i)
        {
            var codes = new List<Pair>();
            i++;
            while (i < pairs.Count && pairs[i].Code != 0)
            {
                codes.Add(pairs[i]);
                i++;
            }
            return codes;
        }

        private static string Get(List<Pair> codes, int code)
        {
            foreach (var c in codes)
            {
                if (c.Code == code) return c.Value;
            }
            return null;
        }

        private static double GetDouble(List<Pair> codes, int code)
        {
            var value = Get(codes, code);
            return value == null ? 0 : double.Parse(value, NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        private static Vector3 GetVector(List<Pair> codes, int xCode)
        {
            return new Vector3(GetDouble(codes, xCode), GetDouble(codes, xCode + 10), GetDouble(codes, xCode + 20));
        }

        private Layer GetLayer(List<Pair> codes)
        {
            string name = Get(codes, 8) ?? "0";
            if (!layers.TryGetValue(name, out Layer layer))
            {
                layer = new Layer(name);
                layers.Add(name, layer);
            }
            return layer;
        }

        private EntityObject ReadEntity(List<Pair> pairs, ref int i)
        {
            string type = pairs[i].Value;
            var codes = ReadCodes(pairs, ref i);
            switch (type)
            {
                case "LINE":
                    return new Line { Layer = GetLayer(codes), StartPoint = GetVector(codes, 10), EndPoint = GetVector(codes, 11) };
                // Group code 70, the invisible-edge flags, is not read here; netDxf's Face3D keeps
                // those edge flags.
                case "3DFACE":
                    return new Face3D
                    {
                        Layer = GetLayer(codes),
                        FirstVertex = GetVector(codes, 10),
                        SecondVertex = GetVector(codes, 11),
                        ThirdVertex = GetVector(codes, 12),
                        FourthVertex = GetVector(codes, 13)
                    };
                // Scale (codes 41 to 43) and rotation (code 50) are ignored; netDxf's Insert reads
                // both.
                case "INSERT":
                    var insert = new Insert { Layer = GetLayer(codes), BlockName = Get(codes, 2) ?? string.Empty, Position = GetVector(codes, 10) };
                    inserts.Add(insert);
                    return insert;
                case "POLYLINE":
                    var flags = (int)GetDouble(codes, 70);
                    var polyline = new Polyline3D { Layer = GetLayer(codes), IsClosed = (flags & 1) != 0 };
                    while (i < pairs.Count && pairs[i].Value == "VERTEX")
                    {
                        var vertex = ReadCodes(pairs, ref i);
                        polyline.Vertexes.Add(GetVector(vertex, 10));
                    }
                    if (i < pairs.Count && pairs[i].Value == "SEQEND")
                    {
                        ReadCodes(pairs, ref i);
                    }
                    // Only 3D polylines (flag 8) are kept; 2D polylines and meshes are skipped.
                    return (flags & 8) != 0 ? polyline : null;
                default:
                    return null;
            }
        }
    }
}
