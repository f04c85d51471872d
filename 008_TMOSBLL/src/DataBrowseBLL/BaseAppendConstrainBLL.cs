/*
 * Editing state for a constraint between two StudyPoint objects, meant for WPF binding, where each
 * property setter calls risPropertyChanged with its own name. Assigning DisConstrainP1 or
 * DisConstrainP2 copies that point's N, E, Z and six D terms into flat properties and recomputes
 * CoordDistanceAcc once both points are present. SetProperties writes this state into a model of
 * type T, and SetBLLPropeties reads a model's D terms, type and edge flag back. Derived classes
 * extend SetProperties to add their own fields.
 */
using MathNet.Numerics.LinearAlgebra;
using AlveTix.OtherModel;
using QuariLor;
using QuariLor.TraverseNet;
using QuariLor.TraverseNet.Adjust;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.DataBrowseBLL
{
    public class BaseAppendConstrainBLL<T> : MsgBroadcaster where T : BaseAppendConstrain
    {
        /// <summary>
        /// Defaults to true, and AppendConstrainType defaults to DistanceRestrict, until a model is
        /// loaded through SetBLLPropeties.
        /// </summary>
        private bool isKnownEdge = true;
        private double p1N;
        private double p1E;
        private double p1Z;
        private double p2N;
        private double p2E;
        private double p2Z;
        /// <summary>
        /// The six D terms per point fill a symmetric 3x3 matrix in N, E, Z order: three diagonal
        /// entries and three mirrored off-diagonal pairs.
        /// </summary>
        private double p1dNN;
        private double p1dEE;
        private double p1dZZ;
        private double p1dNE;
        private double p1dNZ;
        private double p1dEZ;
        private double p2dNN;
        private double p2dEE;
        private double p2dZZ;
        private double p2dNE;
        private double p2dNZ;
        private double p2dEZ;
        private double coordDistance;
        private double coordDistanceAcc;
        public double P1N
        { get { return p1N; } set { p1N = value; risPropertyChanged("P1N"); } }
        public double P1E
        { get { return p1E; } set { p1E = value; risPropertyChanged("P1E"); } }
        public double P1Z
        { get { return p1Z; } set { p1Z = value; risPropertyChanged("P1Z"); } }
        public double P2N
        { get { return p2N; } set { p2N = value; risPropertyChanged("P2N"); } }
        public double P2E
        { get { return p2E; } set { p2E = value; risPropertyChanged("P2E"); } }
        public double P2Z
        { get { return p2Z; } set { p2Z = value; risPropertyChanged("P2Z"); } }
        public double P1dNN
        { get { return p1dNN; } set { p1dNN = value; risPropertyChanged("P1dNN"); } }
        public double P1dEE
        { get { return p1dEE; } set { p1dEE = value; risPropertyChanged("P1dEE"); } }
        public double P1dZZ
        { get { return p1dZZ; } set { p1dZZ = value; risPropertyChanged("P1dZZ"); } }
        public double P1dNE
        { get { return p1dNE; } set { p1dNE = value; risPropertyChanged("P1dNE"); } }
        public double P1dNZ
        { get { return p1dNZ; } set { p1dNZ = value; risPropertyChanged("P1dNZ"); } }
        public double P1dEZ
        { get { return p1dEZ; } set { p1dEZ = value; risPropertyChanged("P1dEZ"); } }
        public double P2dNN
        { get { return p2dNN; } set { p2dNN = value; risPropertyChanged("P2dNN"); } }
        public double P2dEE
        { get { return p2dEE; } set { p2dEE = value; risPropertyChanged("P2dEE"); } }
        public double P2dZZ
        { get { return p2dZZ; } set { p2dZZ = value; risPropertyChanged("P2dZZ"); } }
        public double P2dNE
        { get { return p2dNE; } set { p2dNE = value; risPropertyChanged("P2dNE"); } }
        public double P2dNZ
        { get { return p2dNZ; } set { p2dNZ = value; risPropertyChanged("P2dNZ"); } }
        public double P2dEZ
        { get { return p2dEZ; } set { p2dEZ = value; risPropertyChanged("P2dEZ"); } }
        public double CoordDistance { get { return coordDistance; } set { coordDistance = value; risPropertyChanged("CoordDistance"); } }
        public double CoordDistanceAcc { get { return coordDistanceAcc; } set { coordDistanceAcc = value; risPropertyChanged("CoordDistanceAcc"); } }

        private StudyPoint disConstrainP1;
        private StudyPoint disConstrainP2;
        public StudyPoint DisConstrainP1
        {
            get { return disConstrainP1; }
            set
            {
                // A null assignment leaves the previous point and its copied values in place but
                // still raises the change notice for DisConstrainP1.
                if (value != null)
                {
                    disConstrainP1 = value;
                    P1N = value.N;
                    P1E = value.E;
                    P1Z = value.Z;
                    P1dNN = value.Dnn;
                    P1dEE = value.Dee;
                    P1dZZ = value.Dzz;
                    P1dNE = value.Dne;
                    P1dEZ = value.Dez;
                    P1dNZ = value.Dnz;
                    // Runs after every field is copied, so the accuracy uses this point's own D
                    // terms; it returns early until the other point is also set.
                    CalDistanceAcc();
                }
                risPropertyChanged("DisConstrainP1");
            }
        }
        public StudyPoint DisConstrainP2
        {
            get { return disConstrainP2; }
            set
            {
                // Same rules as DisConstrainP1: null keeps the old point, and the accuracy is
                // recomputed only once both points exist.
                if (value != null)
                {
                    disConstrainP2 = value;
                    P2N = value.N;
                    P2E = value.E;
                    P2Z = value.Z;
                    P2dNN = value.Dnn;
                    P2dEE = value.Dee;
                    P2dZZ = value.Dzz;
                    P2dNE = value.Dne;
                    P2dEZ = value.Dez;
                    P2dNZ = value.Dnz;
                    CalDistanceAcc();
                }
                risPropertyChanged("DisConstrainP2");
            }
        }
        public bool IsKnownEdge
        {
            get { return isKnownEdge; }
            set
            {
                isKnownEdge = value; risPropertyChanged("IsKnownEdge");
            }
        }
        private AppendConstrainType appendConstrainType = AppendConstrainType.DistanceRestrict;
        public AppendConstrainType AppendConstrainType
        {
            get { return appendConstrainType; }
            set { appendConstrainType = value; risPropertyChanged("AppendConstrainType"); }
        }
        /// <summary>
        /// Precondition: both DisConstrainP1 and DisConstrainP2 are non-null, because their ID
        /// properties are read without a check. Point1 and Point2 are built from the points, while
        /// coordinates and D terms come from the flat properties, which may have been edited after
        /// the points were chosen.
        /// </summary>
        protected virtual void SetProperties(T value)
        {
            value.P1Id = DisConstrainP1.ID;
            value.P2Id = DisConstrainP2.ID;
            value.Point1 = ConvertSpTool.GetAdjIniPoint(DisConstrainP1);
            value.Point2 = ConvertSpTool.GetAdjIniPoint(DisConstrainP2);
            value.P1N = P1N;
            value.P1E = P1E;
            value.P1Z = P1Z;
            value.P2N = P2N;
            value.P2E = P2E;
            value.P2Z = P2Z;
            value.P1dNN = P1dNN;
            value.P1dEE = P1dEE;
            value.P1dZZ = P1dZZ;
            value.P1dNE = P1dNE;
            value.P1dEZ = P1dEZ;
            value.P1dNZ = P1dNZ;
            value.P2dNN = P2dNN;
            value.P2dEE = P2dEE;
            value.P2dZZ = P2dZZ;
            value.P2dNE = P2dNE;
            value.P2dEZ = P2dEZ;
            value.P2dNZ = P2dNZ;
            value.AppendConstrainType = AppendConstrainType;
            value.IsKnowEdge = IsKnownEdge;
        }

        /// <summary>
        /// Coordinates come from the current points, not from the model, and are skipped for a null
        /// point. D terms, type and edge flag come from the model. CoordDistanceAcc is not
        /// recalculated here, so it keeps the value computed when the points were assigned.
        /// </summary>
        protected void SetBLLPropeties(T value)
        {
            if (DisConstrainP1 != null)
            {
                P1N = DisConstrainP1.N;
                P1E = DisConstrainP1.E;
                P1Z = DisConstrainP1.Z;
            }
            if (DisConstrainP2 != null)
            {
                P2N = DisConstrainP2.N;
                P2E = DisConstrainP2.E;
                P2Z = DisConstrainP2.Z;
            }
            P1dNN = value.P1dNN;
            P1dEE = value.P1dEE;
            P1dZZ = value.P1dZZ;
            P1dNE = value.P1dNE;
            P1dEZ = value.P1dEZ;
            P1dNZ = value.P1dNZ;
            P2dNN = value.P2dNN;
            P2dEE = value.P2dEE;
            P2dZZ = value.P2dZZ;
            P2dNE = value.P2dNE;
            P2dEZ = value.P2dEZ;
            P2dNZ = value.P2dNZ;
            AppendConstrainType = value.AppendConstrainType;
            IsKnownEdge = value.IsKnowEdge;
        }

        /// <summary>
        /// If either point is null, the method returns and CoordDistanceAcc keeps its previous
        /// value.
        /// </summary>
        public void CalDistanceAcc()
        {
            if (DisConstrainP1 == null || DisConstrainP2 == null)
            {
                return;
            }
            // Index 0 is N, index 1 is E and index 2 is Z. For example, P1dNE goes into both [0,1]
            // and [1,0].
            Matrix<double> datap1 = Matrix<double>.Build.Sparse(3, 3);
            Matrix<double> datap2 = Matrix<double>.Build.Sparse(3, 3);

            datap1[0, 0] = P1dNN;
            datap1[1, 1] = P1dEE;
            datap1[2, 2] = P1dZZ;
            // The lowercase backing fields hold the same values that the properties return.
            datap1[1, 0] = datap1[0, 1] = p1dNE;
            datap1[0, 2] = datap1[2, 0] = p1dNZ;
            datap1[1, 2] = datap1[2, 1] = p1dEZ;
            datap2[0, 0] = P2dNN;
            datap2[1, 1] = P2dEE;
            datap2[2, 2] = P2dZZ;
            datap2[1, 0] = datap2[0, 1] = p2dNE;
            datap2[0, 2] = datap2[2, 0] = p2dNZ;
            datap2[1, 2] = datap2[2, 1] = p2dEZ;
            // Coordinates are read straight from the StudyPoint objects, while the matrices use
            // the possibly edited D terms.
            CoordDistanceAcc = BaseAdjustor.GetTwoPointDistAcc3D(datap1, datap2, new Coordinate(DisConstrainP1.N, DisConstrainP1.E, DisConstrainP1.Z),
                new Coordinate(DisConstrainP2.N, DisConstrainP2.E, DisConstrainP2.Z));
        }
    }
}
