// Stand-in for netDxf (not served): the entity types the DXF reader builds (LINE, 3DFACE, INSERT, 3D POLYLINE).
using System.Collections.Generic;
using netDxf.Blocks;
using netDxf.Tables;

namespace netDxf.Entities
{
    /// <summary>
    /// netDxf entities also carry colour, linetype, lineweight and a handle; this stub keeps only
    /// the owner and the layer.
    /// </summary>
    public abstract class EntityObject
    {
        /// <summary>
        /// The block (or model space) the entity was read in.
        /// </summary>
        public Block Owner { get; internal set; }

        public Layer Layer { get; internal set; }

        public override string ToString()
        {
            return GetType().Name;
        }
    }

    public class Line : EntityObject
    {
        public Vector3 StartPoint { get; set; }
        public Vector3 EndPoint { get; set; }
    }

    public class Face3D : EntityObject
    {
        public Vector3 FirstVertex { get; set; }
        public Vector3 SecondVertex { get; set; }
        public Vector3 ThirdVertex { get; set; }
        public Vector3 FourthVertex { get; set; }
    }

    public class Polyline3D : EntityObject
    {
        public List<Vector3> Vertexes { get; } = new List<Vector3>();
        public bool IsClosed { get; set; }
    }

    public class Insert : EntityObject
    {
        public Block Block { get; internal set; }
        public Vector3 Position { get; set; }

        internal string BlockName { get; set; }
    }
}

namespace netDxf.Blocks
{
    public class Block
    {
        public Block(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public List<netDxf.Entities.EntityObject> Entities { get; } = new List<netDxf.Entities.EntityObject>();
    }
}

namespace netDxf.Tables
{
    public class Layer
    {
        public Layer(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}

namespace netDxf.Header
{
    public enum DxfVersion
    {
        Unknown = 0,
        AutoCad12,
        AutoCad2000,
        AutoCad2004,
        AutoCad2007,
        AutoCad2010,
        AutoCad2013,
        AutoCad2018
    }
}
