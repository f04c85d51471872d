// Stand-in for the MxDraw CAD ActiveX interop types (MxDrawXLib, not served). A CAD host: these objects keep the
// entities, blocks and selections set on them; nothing is drawn. Only the members the program calls.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("AxMxDrawXLib")]

namespace MxDrawXLib
{
    public class MxDrawPoint
    {
        public double x { get; set; }
        public double y { get; set; }
        public double z { get; set; }
    }

    public class MxDrawResbuf
    {
    }

    public class MxDrawMcCmColor
    {
        public int Red { get; private set; }
        public int Green { get; private set; }
        public int Blue { get; private set; }

        public void SetRGB(int red, int green, int blue)
        {
            Red = red;
            Green = green;
            Blue = blue;
        }
    }

    public interface IMxDrawSymbolTableRecord
    {
    }

    public class MxDrawMcDbObject
    {
        internal MxDrawDatabase Database { get; set; }

        public long ObjectID { get; internal set; }

        /// <summary>
        /// Removes the object from its database.
        /// </summary>
        public void Erase()
        {
            Database?.Remove(ObjectID);
        }
    }

    /// <summary>
    /// One drawn entity: its kind (McDbLine, McDbCircle, McDbText, McDbPolyline, McDbHatch, McDbPoint,
    /// McDbRasterImage, McDbBlockReference), layer, colour, width and defining points.
    /// </summary>
    public class MxDrawEntity : MxDrawMcDbObject
    {
        public string ObjectName { get; internal set; }
        public string Layer { get; set; }
        public Color Color { get; set; }
        public double LineWidth { get; set; }
        public List<MxDrawPoint> Points { get; } = new List<MxDrawPoint>();
        public double Radius { get; internal set; }
        public string Text { get; internal set; }
        public double TextHeight { get; internal set; }
        public string FileName { get; internal set; }

        internal virtual MxDrawEntity Clone()
        {
            var clone = new MxDrawEntity
            {
                ObjectName = ObjectName,
                Layer = Layer,
                Color = Color,
                LineWidth = LineWidth,
                Radius = Radius,
                Text = Text,
                TextHeight = TextHeight,
                FileName = FileName
            };
            clone.Points.AddRange(Points.Select(p => new MxDrawPoint { x = p.x, y = p.y, z = p.z }));
            return clone;
        }

        public virtual void GetBoundingBox(out MxDrawPoint minPoint, out MxDrawPoint maxPoint)
        {
            minPoint = null;
            maxPoint = null;
            if (Points.Count == 0) return;
            double r = Radius;
            double minX = Points.Min(p => p.x) - r, minY = Points.Min(p => p.y) - r;
            double maxX = Points.Max(p => p.x) + r, maxY = Points.Max(p => p.y) + r;
            if (Text != null)
            {
                // Text runs to the right of its insertion point, one height per character.
                maxX += TextHeight * Text.Length;
                maxY += TextHeight;
            }
            minPoint = new MxDrawPoint { x = minX, y = minY };
            maxPoint = new MxDrawPoint { x = maxX, y = maxY };
        }
    }

    public class MxDrawAttribute
    {
        public MxDrawPoint Position { get; set; }
        public MxDrawPoint AlignmentPoint { get; set; }
        public double Oblique { get; set; }
        public double Rotation { get; set; }
        public double Height { get; set; }
        public MxDrawMcCmColor TrueColor { get; } = new MxDrawMcCmColor();
        public string TextString { get; set; }
        public bool IsInvisible { get; set; }
    }

    public class MxDrawBlockReference : MxDrawEntity
    {
        public MxDrawBlockTableRecord Block { get; internal set; }
        public double Scale { get; internal set; } = 1;
        public double Angle { get; internal set; }
        public List<MxDrawAttribute> Attributes { get; } = new List<MxDrawAttribute>();

        public MxDrawPoint Position
        {
            get => Points.Count > 0 ? Points[0] : null;
            set
            {
                Points.Clear();
                if (value != null) Points.Add(value);
            }
        }

        public MxDrawAttribute AppendAttribute()
        {
            var attribute = new MxDrawAttribute();
            Attributes.Add(attribute);
            return attribute;
        }

        public override void GetBoundingBox(out MxDrawPoint minPoint, out MxDrawPoint maxPoint)
        {
            minPoint = null;
            maxPoint = null;
            if (Block == null || Position == null) return;
            bool first = true;
            double minX = 0, minY = 0, maxX = 0, maxY = 0;
            foreach (var ent in Block.Entities)
            {
                ent.GetBoundingBox(out var p1, out var p2);
                if (p1 == null) continue;
                if (first || p1.x < minX) minX = p1.x;
                if (first || p1.y < minY) minY = p1.y;
                if (first || p2.x > maxX) maxX = p2.x;
                if (first || p2.y > maxY) maxY = p2.y;
                first = false;
            }
            if (first) return;
            var origin = Block.Origin ?? new MxDrawPoint();
            double dx = Position.x - origin.x * Scale, dy = Position.y - origin.y * Scale;
            minPoint = new MxDrawPoint { x = minX * Scale + dx, y = minY * Scale + dy };
            maxPoint = new MxDrawPoint { x = maxX * Scale + dx, y = maxY * Scale + dy };
        }
    }

    public class MxDrawBlockTableRecord : IMxDrawBlockTableRecord
    {
        internal MxDrawDatabase Database { get; set; }

        public string Name { get; set; }

        public MxDrawPoint Origin { get; set; }

        public List<MxDrawEntity> Entities { get; } = new List<MxDrawEntity>();

        /// <summary>
        /// Places a reference to the named block in this record (model space adds it to the drawing).
        /// </summary>
        public MxDrawBlockReference InsertBlock(double dInsertPointX, double dInsertPointY, string psxBlkName, double dScale = 1, double dAng = 0)
        {
            var block = Database.BlockTable.GetAt(psxBlkName);
            if (block == null) return null;
            var reference = new MxDrawBlockReference
            {
                ObjectName = "McDbBlockReference",
                Block = block,
                Scale = dScale,
                Angle = dAng,
                Position = new MxDrawPoint { x = dInsertPointX, y = dInsertPointY }
            };
            Append(reference);
            return reference;
        }

        /// <summary>
        /// Copies the entity with the given id into this record.
        /// </summary>
        public MxDrawEntity AddCloneEntity(long lId)
        {
            var source = Database.ObjectIdToObject(lId) as MxDrawEntity;
            if (source == null) return null;
            var clone = source.Clone();
            Append(clone);
            return clone;
        }

        internal void Append(MxDrawEntity entity)
        {
            if (this == Database.ModelSpace)
            {
                Database.Add(entity);
            }
            else
            {
                entity.Database = Database;
                entity.ObjectID = Database.NextId();
                Entities.Add(entity);
            }
        }
    }

    public class MxDrawBlockTable
    {
        internal MxDrawDatabase Database { get; set; }

        internal Dictionary<string, MxDrawBlockTableRecord> Records { get; } = new Dictionary<string, MxDrawBlockTableRecord>();

        public MxDrawBlockTableRecord Add(string pszName)
        {
            var record = GetAt(pszName);
            if (record == null)
            {
                record = new MxDrawBlockTableRecord { Database = Database, Name = pszName };
                Records.Add(pszName, record);
            }
            return record;
        }

        public MxDrawBlockTableRecord GetAt(string pszName)
        {
            Records.TryGetValue(pszName, out var record);
            return record;
        }
    }

    /// <summary>
    /// The drawing: model-space entities by id, the block table and the current selection.
    /// </summary>
    public class MxDrawDatabase
    {
        private long lastId;
        private readonly Dictionary<long, MxDrawEntity> entities = new Dictionary<long, MxDrawEntity>();

        public MxDrawDatabase()
        {
            BlockTable = new MxDrawBlockTable { Database = this };
            ModelSpace = BlockTable.Add("*Model_Space");
        }

        internal MxDrawBlockTable BlockTable { get; }
        internal MxDrawBlockTableRecord ModelSpace { get; }
        internal List<long> CurrentSelection { get; } = new List<long>();

        /// <summary>
        /// The entities of model space, in drawing order.
        /// </summary>
        public IEnumerable<MxDrawEntity> Entities => entities.Values;

        internal long NextId()
        {
            return ++lastId;
        }

        internal long Add(MxDrawEntity entity)
        {
            entity.Database = this;
            entity.ObjectID = NextId();
            entities.Add(entity.ObjectID, entity);
            return entity.ObjectID;
        }

        internal bool Remove(long id)
        {
            CurrentSelection.Remove(id);
            return entities.Remove(id);
        }

        internal void Clear()
        {
            entities.Clear();
            CurrentSelection.Clear();
        }

        public MxDrawMcDbObject ObjectIdToObject(long id)
        {
            entities.TryGetValue(id, out var entity);
            return entity;
        }

        public MxDrawBlockTable GetBlockTable()
        {
            return BlockTable;
        }

        public MxDrawBlockTableRecord CurrentSpace()
        {
            return ModelSpace;
        }
    }

    public class MxDrawSelectionSet : IMxDrawSelectionSet
    {
        private readonly MxDrawDatabase database;
        private readonly List<MxDrawEntity> items = new List<MxDrawEntity>();

        internal MxDrawSelectionSet(MxDrawDatabase database)
        {
            this.database = database;
        }

        public int Count => items.Count;

        public MxDrawEntity Item(int index)
        {
            return items[index];
        }

        /// <summary>
        /// Selects the entities whose extent holds the point (widened by half their line width).
        /// </summary>
        public void SelectAtPoint(MxDrawPoint point, MxDrawResbuf filterData = null)
        {
            // The filter argument is ignored in this stub, so every entity whose box holds the
            // point is selected. MxDraw uses the filter to narrow the selection, for example by
            // entity type or layer.
            items.Clear();
            foreach (var entity in database.Entities)
            {
                entity.GetBoundingBox(out var min, out var max);
                if (min == null) continue;
                double tol = Math.Max(entity.LineWidth / 2, 1e-6);
                if (point.x >= min.x - tol && point.x <= max.x + tol && point.y >= min.y - tol && point.y <= max.y + tol)
                {
                    items.Add(entity);
                }
            }
        }

        public void CurrentSelect(MxDrawResbuf pFilter = null)
        {
            items.Clear();
            foreach (var id in database.CurrentSelection)
            {
                if (database.ObjectIdToObject(id) is MxDrawEntity entity)
                {
                    items.Add(entity);
                }
            }
        }
    }

    /// <summary>
    /// Asks the control running the current command for a point picked by the user; null when the
    /// user cancels (Esc or right button) or no control can take input.
    /// </summary>
    public class MxDrawUtility
    {
        internal static Func<MxDrawPoint, string, MxDrawPoint> PointInput { get; set; }

        public MxDrawPoint GetPoint(MxDrawPoint basePoint, string prompt)
        {
            return PointInput?.Invoke(basePoint, prompt);
        }
    }
}
