/*
 * Wraps attitude and navigation entry points of the native PSINS.dll and adds managed 3x3 matrix
 * helpers. Attitudes travel as Att values in radians, in pitch, roll, yaw order. The wrappers copy
 * them into double arrays, pin those arrays with fixed, call the cdecl entry point and copy the
 * results back. Direction cosine matrices are flat 9-element row-major arrays, built by a2mat or
 * native att2cnb, read back by Cnb2Att and combined with MatMul, Transponse and Multiply. Output
 * arrays come from the caller and are filled in place, so they must be allocated beforehand.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using MathNet.Numerics.LinearAlgebra;
using QuariLor;
using QuariLor.Geometry;

namespace QuariLor
{
    public static class PSINS
    {
        /// <summary>
        /// Every import uses cdecl. Declarations without an access modifier are private, so outside
        /// code reaches those pointer signatures only through methods of this class.
        /// </summary>
        [DllImport("PSINS.dll", CharSet = CharSet.None, CallingConvention = CallingConvention.Cdecl)]
        public static extern int Add(int a1, int a2);

        [DllImport("PSINS.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetK();

        /// <summary>
        /// Takes a zero-terminated directory string, a file name string, a time value and a
        /// 3-element initial attitude; Aligni0 reads three values back from att after the call.
        /// </summary>
        [DllImport("PSINS.dll", CallingConvention = CallingConvention.Cdecl)]
        unsafe static extern int aligni0(byte* dir, byte* fileName, double ts, double* att0, double* att);

        [DllImport("PSINS.dll", CallingConvention = CallingConvention.Cdecl)]
        unsafe static extern int testPtr(byte* dir, byte* fileName);

        [DllImport("PSINS.dll", CallingConvention = CallingConvention.Cdecl)]
        unsafe static extern void att2qnb(double* att, double* qnb);
        [DllImport("PSINS.dll", CallingConvention = CallingConvention.Cdecl)]
        unsafe static extern void qnb2att(double* qnb, double* att);
        [DllImport("PSINS.dll", CallingConvention = CallingConvention.Cdecl)]
        unsafe static extern void att2cnb(double* att, double* cnb);
        [DllImport("PSINS.dll", CallingConvention = CallingConvention.Cdecl)]
        unsafe static extern void initialKf(double t, double ts, double* att, double* pos0, double angularRandoWalk, double velocityRandomWalk, double velocityError, double posError, double* lever);

        [DllImport("PSINS.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int testKf();

        [DllImport("PSINS.dll", CallingConvention = CallingConvention.Cdecl)]
        unsafe static extern void getEn(double* cnb0, double* cnbk, double* E0, double* EK);

        [DllImport("PSINS.dll", EntryPoint = "getCbkb0", CallingConvention = CallingConvention.Cdecl)]
        unsafe static extern void getCbkb0(double* cnb0, double* cnbk, double* cbkb0);

        [DllImport("PSINS.dll", EntryPoint = "multiply", CallingConvention = CallingConvention.Cdecl)]
        unsafe static extern void multiply(double* mat, double* vector, double* output);
        

        [DllImport("PSINS.dll", CallingConvention = CallingConvention.Cdecl)]
        unsafe static extern int updateImu(double* wm, double* vm, double* attOutput);

        [DllImport("PSINS.dll", CallingConvention = CallingConvention.Cdecl)]
        unsafe static extern int updateImuGnss(double* wm, double* vm, double* pos, double* pv, double* attOutput);

        /// <summary>
        /// Pins the pitch, roll, yaw array and the caller's Cnb for the duration of the native
        /// att2cnb call, which receives a pointer into Cnb. Cnb must already be allocated (callers
        /// here pass 9 elements), and the ref is never reassigned.
        /// </summary>
        public unsafe static void att2Cnb(Att att, ref double[] Cnb)
        {
            double[] attArray = new double[]
            {
                att.Pitch,
                att.Roll,
                att.Yaw
            };

            fixed (double* attPtr = attArray)
            {
                fixed (double* cnbPtr = Cnb)
                {
                    att2cnb(attPtr, cnbPtr);
                }
            }
        }

        /// <summary>
        /// Copies the attitude into a pinned 3-element array in pitch, roll, yaw order and hands
        /// native att2qnb a pinned 4-element array. Slots 0..3 of that array are then read as
        /// q0..q3. Returning inside the fixed blocks is allowed because the Quat holds copied
        /// values.
        /// </summary>
        public unsafe static Quat Att2Qnb(Att att)
        {
            double[] temp = new double[3];
            fixed (double* tempPtr = temp)
            {
                tempPtr[0] = att.Pitch;
                tempPtr[1] = att.Roll;
                tempPtr[2] = att.Yaw;

                double[] quatArray = new double[4];
                fixed (double* quatptr = quatArray)
                {
                    att2qnb(tempPtr, quatptr);
                    return new Quat()
                    {
                        q0 = quatptr[0],
                        q1 = quatptr[1],
                        q2 = quatptr[2],
                        q3 = quatptr[3]
                    };
                }
            }

        }

        /// <summary>
        /// Mirrors Att2Qnb's packing: the quaternion goes in as q0..q3, and the three slots read
        /// back after qnb2att become Pitch, Roll and Yaw. resultArray is read after the inner fixed
        /// block, which works because the values live in the managed array.
        /// </summary>
        public unsafe static Att Qnb2Att(Quat quat)
        {
            double[] resultArray = new double[3];
            double[] quatArray = new double[]
            {
                quat.q0,
                quat.q1,
                quat.q2,
                quat.q3,
            };
            fixed (double* resultPtr = resultArray)
            {
                fixed (double* quatArrayPtr = quatArray)
                {
                    qnb2att(quatArrayPtr, resultPtr);
                }
                return new Att()
                {
                    Pitch = resultArray[0],
                    Roll = resultArray[1],
                    Yaw = resultArray[2]
                };
            }
        }

        /// <summary>
        /// Writes each char of str as one byte and then a zero terminator, so strPtr needs room for
        /// str.Length + 1 bytes; both callers stackalloc exactly that.
        /// </summary>
        private unsafe static void SetPtrValue(string str, byte* strPtr)
        {
            for (int i = 0; i < str.Length; i++)
            {
                strPtr[i] = (byte)str[i];
            }
            strPtr[str.Length] = 0;
        }

        /// <summary>
        /// The path is split because native aligni0 takes the directory and file name separately.
        /// Both become zero-terminated stack buffers that stay valid until this method returns,
        /// which covers the native call. The initial attitude goes in as pitch, roll, yaw, and the
        /// three values written back are returned as a new Att.
        /// </summary>
        public unsafe static Att Aligni0(string fileFullName, double ts, Att att0)
        {
            string dirString = Path.GetDirectoryName(fileFullName);
            string fileName = Path.GetFileName(fileFullName);
            byte* dirPtr = stackalloc byte[dirString.Length + 1];
            byte* fileNamePtr = stackalloc byte[fileName.Length + 1];
            SetPtrValue(dirString, dirPtr);
            SetPtrValue(fileName, fileNamePtr);
            double[] resultArray = new double[3];
            double[] att0Array = new double[]
            {
                att0.Pitch,
                att0.Roll,
                att0.Yaw
            };
            fixed (double* resultPtr = resultArray)
            {
                fixed (double* att0ArrayPtr = att0Array)
                {
                    aligni0(dirPtr, fileNamePtr, ts, att0ArrayPtr, resultPtr);
                    //path变成byte[]指针，文件夹路径string，文件名string不变，时间保持原状，基础姿态变成double[]
                }
            }
            return new Att()
            {
                Pitch = resultArray[0],
                Roll = resultArray[1],
                Yaw = resultArray[2],
            };
        }

        /// <summary>
        /// Matrix form of the update, with every array flat 3x3 row-major: cnbkT = transpose of
        /// cnbk, cbkb0 = cnbkT × cnb0, then Ek = cbkb0 × E0. The steps must run in this order
        /// because each uses the previous output. No output array may be the same array as one of
        /// its inputs, because Transponse and MatMul write while still reading.
        /// </summary>
        public static void GetEk(double[] cnb0, double[] cnbk, double[] E0, ref double[] Ek, ref double[] cbkb0, ref double[] cnbkT)
        {
            Transponse(cnbk, ref cnbkT);

            MatMul(cnbkT, cnb0, ref cbkb0);

            MatMul(cbkb0, E0, ref Ek);
        }

        /// <summary>
        /// Geometric form: rather than multiplying matrices, it rotates E0's three columns by the
        /// attitude change from att0 to attk and writes them back as Ek's columns. E0 and Ek are
        /// flat 9-element row-major arrays, and Ek is filled in place.
        /// </summary>
        public static void GetEk(Att att0, Att attk, double[] E0, ref double[] Ek)
        {
            // The identity values are all overwritten by the loop below, where E0[i*3+j] lands at
            // row i, column j (for example E0[5] goes to [1,2]).
            double[,] E0Arr = new double[,]
            {
                {1, 0, 0 },
                {0, 1, 0 },
                {0, 0, 1 },
            };

            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    E0Arr[i, j] = E0[i * 3 + j];
                }
            }

            // Fixed Z axis: the yaw step turns about this axis, not about a rotated frame axis.
            double[] aroundZ = new double[] { 0, 0, 1 };
            // Column 0 of E0 (touYing); dongXi and suDu below are columns 1 and 2.
            double[] touYing = new double[]
            {
                E0Arr[0,0],
                E0Arr[1,0],
                E0Arr[2,0]
            };
            double[] dongXi = new double[]
            {
                E0Arr[0,1],
                E0Arr[1,1],
                E0Arr[2,1]
            };
            double[] suDu = new double[]
            {
                E0Arr[0,2],
                E0Arr[1,2],
                E0Arr[2,2]
            };
            // The yaw change in degrees from GetdYaw is turned into a rotation angle. A negative
            // result is negated (-30 becomes 30), and anything else becomes 360 minus itself (30
            // becomes 330, 0 becomes 360).
            double dYaw = AngCoordCaculater.GetdYaw(MathTool.RadToDeg(attk.Yaw), MathTool.RadToDeg(att0.Yaw));

            if (dYaw < 0)
            {
                dYaw = -1 * dYaw;
            }
            else
            {
                dYaw = 360 - dYaw;
            }
            // dPitch is taken from the Roll difference and dRoll from the Pitch difference, both
            // in degrees. A negative difference gets 360 added, so -5 becomes 355 while 5 stays 5.
            double dPitch = MathTool.RadToDeg(attk.Roll) - MathTool.RadToDeg(att0.Roll);
            double dRoll = MathTool.RadToDeg(attk.Pitch) - MathTool.RadToDeg(att0.Pitch);
            if (dPitch < 0)
            {
                dPitch = 360 + dPitch;
            }

            if (dRoll < 0)
            {
                dRoll += 360;
            }
            // The order matters. First all three columns turn about Z by dYaw. Then touYing and
            // suDu turn about the already rotated dongXi by dPitch. Last, suDu and dongXi turn
            // about the rotated touYing by dRoll.
            touYing = VectorTool.RotateAroundVector(touYing, aroundZ, dYaw);
            dongXi = VectorTool.RotateAroundVector(dongXi, aroundZ, dYaw);
            suDu = VectorTool.RotateAroundVector(suDu, aroundZ, dYaw);

            touYing = VectorTool.RotateAroundVector(touYing, dongXi, dPitch);
            suDu = VectorTool.RotateAroundVector(suDu, dongXi, dPitch);

            suDu = VectorTool.RotateAroundVector(suDu, touYing, dRoll);
            dongXi = VectorTool.RotateAroundVector(dongXi, touYing, dRoll);


            // The vectors are stored as columns: touYing goes to indices 0, 3, 6, dongXi to 1, 4,
            // 7 and suDu to 2, 5, 8, matching how they were taken out of E0.
            Ek[0] = touYing[0];
            Ek[3] = touYing[1];
            Ek[6] = touYing[2];

            Ek[1] = dongXi[0];
            Ek[4] = dongXi[1];
            Ek[7] = dongXi[2];


            Ek[2] = suDu[0];
            Ek[5] = suDu[1];
            Ek[8] = suDu[2];
        }



        /// <summary>
        /// Pins both attitude matrices and the output, then passes all three to native getCbkb0;
        /// cbkb0 must be allocated by the caller.
        /// </summary>
        public unsafe static void GetCbkb0(double[] cnb0, double[] cnbk, ref double[] cbkb0)
        {
            fixed (double* cnb0Arr = cnb0)
            {
                fixed (double* cnbKArr = cnbk)
                {
                    fixed (double* cbkb0Ptr = cbkb0)
                    {
                        getCbkb0(cnb0Arr, cnbKArr, cbkb0Ptr);
                    }
                }
            }

        }

        /// <summary>
        /// Prints the att2Cnb matrix for DegToRad(-2), DegToRad(1), DegToRad(1), then again with
        /// pitch shifted by 2π, then the managed a2mat result for the shifted attitude. Each is
        /// printed as three rows of the flat row-major array. The third step writes into the same
        /// Cnb array as the second.
        /// </summary>
        public static void TestAtt2Cnb()
        {
            double[] Cnb = new double[9];
            Att testAttNow = new Att();
            testAttNow.Pitch = MathTool.DegToRad(-2);
            testAttNow.Roll = MathTool.DegToRad(1);
            testAttNow.Yaw = MathTool.DegToRad(1);
            att2Cnb(testAttNow, ref Cnb);

            Console.WriteLine($"{Cnb[0]} {Cnb[1]} {Cnb[2]}");
            Console.WriteLine($"{Cnb[3]} {Cnb[4]} {Cnb[5]}");
            Console.WriteLine($"{Cnb[6]} {Cnb[7]} {Cnb[8]}");
            Console.WriteLine("方法2：");
            Cnb = new double[9];
            testAttNow.Pitch = MathTool.DegToRad(-2) + Math.PI * 2;

            testAttNow.Roll = MathTool.DegToRad(1);
            testAttNow.Yaw = MathTool.DegToRad(1);
            att2Cnb(testAttNow, ref Cnb);

            Console.WriteLine($"{Cnb[0]} {Cnb[1]} {Cnb[2]}");
            Console.WriteLine($"{Cnb[3]} {Cnb[4]} {Cnb[5]}");
            Console.WriteLine($"{Cnb[6]} {Cnb[7]} {Cnb[8]}");

            Console.WriteLine("方法3：");
            a2mat(testAttNow, ref Cnb);
            Console.WriteLine($"{Cnb[0]} {Cnb[1]} {Cnb[2]}");
            Console.WriteLine($"{Cnb[3]} {Cnb[4]} {Cnb[5]}");
            Console.WriteLine($"{Cnb[6]} {Cnb[7]} {Cnb[8]}");
        }

        /// <summary>
        /// Packs both 3-axis inputs into arrays, pins them together with the caller's ouputAtt and
        /// passes all three pointers to native updateImu; ouputAtt must be allocated beforehand.
        /// </summary>
        public unsafe static void UpdateImu(double wx, double wy, double wz, double vx, double vy, double vz, double[] ouputAtt)
        {
            double[] wm = new double[]
            {
                wx, wy, wz
            };
            double[] vm = new double[]
            {
                vx, vy, vz
            };

            fixed (double* wmPtr = wm)
            {
                fixed (double* vmPtr = vm)
                {
                    fixed (double* attPtr = ouputAtt)
                    {
                        updateImu(wmPtr, vmPtr, attPtr);
                    }
                }
            }
        }
        /// <summary>
        /// Follows the UpdateImu pattern with two more 3-element inputs: pos is lat, lon, hgt and
        /// pv is ve, vn, vh, in that order. attOutput is pinned and handed to native updateImuGnss.
        /// </summary>
        public unsafe static void UpdateImuGnss(
       double wx, double wy, double wz,
       double vx, double vy, double vz,
       double lat, double lon, double hgt,
       double ve, double vn, double vh,
       double[] attOutput
   )
        {
            double[] wm = new double[]
          { wx, wy, wz };

            double[] vm = new double[]
           { vx, vy, vz };

            double[] pos = new double[]
            { lat, lon, hgt };

            double[] pv = new double[]
            { ve, vn, vh };

            fixed (double* wmPtr = wm)
            {
                fixed (double* vmPtr = vm)
                {
                    fixed (double* posPtr = pos)
                    {
                        fixed (double* pvPtr = pv)
                        {
                            fixed (double* attoutputtPtr = attOutput)
                            {
                                updateImuGnss(wmPtr, vmPtr, posPtr, pvPtr, attoutputtPtr);
                            }

                        }

                    }
                }
            }
        }

        /// <summary>
        /// Sends a fixed directory and file name to native testPtr as zero-terminated stack byte
        /// strings, using the same conversion as Aligni0.
        /// </summary>
        public unsafe static void Test()
        {
            string dirString = @"C:\Users\galreren\Desktop";
            string fileName = "aaa.txt";


            byte* dirPtr = stackalloc byte[dirString.Length + 1];
            byte* fileNamePtr = stackalloc byte[fileName.Length + 1];
            SetPtrValue(dirString, dirPtr);
            SetPtrValue(fileName, fileNamePtr);


            testPtr(dirPtr, fileNamePtr);
        }

        /// <summary>
        /// Round-trips DegToRad(15), DegToRad(20) and DegToRad(21) through Att2Qnb and Qnb2Att,
        /// then converts the recovered angles with RadToDeg into dp, dr and dy.
        /// </summary>
        public static void TestAttQnb()
        {
            Att att = new Att();
            att.Pitch = MathTool.DegToRad(15);
            att.Roll = MathTool.DegToRad(20);
            att.Yaw = MathTool.DegToRad(21);

            Quat quat = Att2Qnb(att);

            Att att2 = Qnb2Att(quat);

            double dp = MathTool.RadToDeg(att2.Pitch);
            double dr = MathTool.RadToDeg(att2.Roll);
            double dy = MathTool.RadToDeg(att2.Yaw);
        }

        /// <summary>
        /// Runs the same round trip as TestAttQnb but calls the native functions directly on pinned
        /// arrays; qnb2att receives attOutput, and only the quaternion array is returned.
        /// </summary>
        public unsafe static double[] TestAttQnb2()
        {
            double[] att = new double[]
            {
                MathTool.DegToRad(15),
                MathTool.DegToRad(20),
                MathTool.DegToRad(21)
            };
            double[] attOutput = new double[3];
            double[] qnb = new double[4];

            fixed (double* attPtr = att)
            {
                fixed (double* qnbPtr = qnb)
                {
                    fixed (double* test = attOutput)
                    {
                        att2qnb(attPtr, qnbPtr);
                        qnb2att(qnbPtr, test);
                    }
                }
            }

            return qnb;
        }

        /// <summary>
        /// Builds cnb with Att2Cnb for pitch DegToRad(10), roll -DegToRad(10) and yaw DegToRad(20),
        /// then prints it. The cnb[i++] terms in each interpolated string are evaluated left to
        /// right, so the lines show indices 0-2, 3-5 and 6-8.
        /// </summary>
        public static void TestICP()
        {

            double[] cnb = new double[9];
            Att2Cnb(new Att() { Pitch = MathTool.DegToRad(10), Roll = -MathTool.DegToRad(10), Yaw = MathTool.DegToRad(20) }, ref cnb);
            int i = 0;
            Console.WriteLine($"{cnb[i++]} {cnb[i++]} {cnb[i++]}");
            Console.WriteLine($"{cnb[i++]} {cnb[i++]} {cnb[i++]}");
            Console.WriteLine($"{cnb[i++]} {cnb[i++]} {cnb[i++]}");

            Console.WriteLine();
            Console.WriteLine();
            // Three axis vectors of lengths 2, 5 and 6 are rotated by cnb through Multiply and
            // then added to pos (2, 3, 4) with XYZ's + operator.
            var initX = new XYZ(2, 0, 0);
            var initY = new XYZ(0, 5, 0);
            var initZ = new XYZ(0, 0, 6);

            var pos = new XYZ(2, 3, 4);
            double[] newX = new double[3];
            PSINS.Multiply(cnb, initX.ToXYZArray(), ref newX);
            double[] newY = new double[3];
            PSINS.Multiply(cnb, initY.ToXYZArray(), ref newY);
            double[] newZ = new double[3];
            PSINS.Multiply(cnb, initZ.ToXYZArray(), ref newZ);

            var uGNSSpoints = new XYZ[]
            {
                     new XYZ(newX)+pos,
                     new XYZ(newY) + pos,
                     new XYZ(newZ) + pos,
            };

            var uIMUPoints = new XYZ[]
            {
                initX,
                initY,
                initZ
            };
            // Coordinate systems are built from the moved points and from the original points.
            // cnbResult is the moved system's GetTransponseMatrix(true) times the inverse of the
            // original system's, and it is printed after cnb.
            TMOSCoorsSys uGNSSSystmeStart = new TMOSCoorsSys(uGNSSpoints[0], uGNSSpoints[1], uGNSSpoints[2]);
            TMOSCoorsSys uIMUSystmeNow = new TMOSCoorsSys(uIMUPoints[0], uIMUPoints[1], uIMUPoints[2]);

            Matrix<double> uGNSSSystmeStartT = uGNSSSystmeStart.GetTransponseMatrix(true);
            Matrix<double> imuT = uIMUSystmeNow.GetTransponseMatrix(true);

            Matrix<double> cnbResult = uGNSSSystmeStartT * imuT.Inverse();
            Console.WriteLine(cnbResult);
        }

        /// <summary>
        /// Converts a mixed-sign attitude with att2Cnb, converts back with Cnb2Att and asserts each
        /// angle within 1e-5 rad. It then rebuilds the matrix from the recovered angles and
        /// compares all nine entries. Negative inputs compare correctly because Cnb2Att returns
        /// pitch in [-π/2, π/2] and roll and yaw in [-π, π]. Debug.Assert only runs in builds with
        /// DEBUG defined.
        /// </summary>
        public static void TestAttCnb()
        {
            double pitch = -MathTool.DegToRad(10.1);
            double yaw = MathTool.DegToRad(21);
            double roll = -MathTool.DegToRad(30.1);
            Att speAtt = new Att()
            {

                Pitch = pitch,

                Yaw = yaw,

                Roll = roll

            };
            double[] cnb = new double[9];
            PSINS.att2Cnb(speAtt, ref cnb);

            Att deAtt = Cnb2Att(cnb);

            Debug.Assert(Math.Abs(deAtt.Yaw - yaw) < 0.00001);
            Debug.Assert(Math.Abs(deAtt.Pitch - pitch) < 0.00001);
            Debug.Assert(Math.Abs(deAtt.Roll - roll) < 0.00001);


            double[] cnb2 = new double[9];
            att2Cnb(deAtt, ref cnb2);

            for (int i = 0; i < 9; i++)
            {
                Debug.Assert(Math.Abs(cnb[i] - cnb2[i]) < 0.00001);
            }
        }

        /// <summary>
        /// Fills an existing Matrix from the flat row-major result of Att2Cnb: indices 0-2 go to
        /// row 0, 3-5 to row 1 and 6-8 to row 2. Cnb must already be at least 3x3 and is written in
        /// place, not replaced.
        /// </summary>
        public static void Att2Cnb(Att att, ref MathNet.Numerics.LinearAlgebra.Matrix<double> Cnb)
        {
            double[] cnb1 = new double[9];

            Att2Cnb(att, ref cnb1);

            int i = 0;

            Cnb[0, 0] = cnb1[i++];
            Cnb[0, 1] = cnb1[i++];
            Cnb[0, 2] = cnb1[i++];

            Cnb[1, 0] = cnb1[i++];
            Cnb[1, 1] = cnb1[i++];
            Cnb[1, 2] = cnb1[i++];

            Cnb[2, 0] = cnb1[i++];
            Cnb[2, 1] = cnb1[i++];
            Cnb[2, 2] = cnb1[i++];
        }
        /// <summary>
        /// Adds 2π to each negative angle before a2mat. Sine and cosine have period 2π, so the
        /// matrix equals the one for the raw angles: yaw -π/2 becomes 3π/2, still with sin -1 and
        /// cos 0. att is a copy of the caller's struct, so the caller's angles stay unchanged.
        /// </summary>
        public static void Att2Cnb(Att att, ref double[] Cnb)
        {

            if (att.Yaw < 0)
            {
                att.Yaw += 2 * Math.PI;
            }
            if (att.Pitch < 0)
            {
                att.Pitch += 2 * Math.PI;
            }
            if (att.Roll < 0)
            {
                att.Roll += 2 * Math.PI;
            }



            a2mat(att, ref Cnb);




        }

        /// <summary>
        /// Builds the matrix in radians: pitch gives si and ci, roll gives sj and cj, yaw gives sh
        /// and ch, and Cnb is filled row-major. Entry 7 is sin pitch, entries 6 and 8 carry roll
        /// scaled by cos pitch, and entries 1 and 4 carry yaw scaled by cos pitch; Cnb2Att inverts
        /// exactly these. All angles zero gives the identity.
        /// </summary>
        private static void a2mat(Att att, ref double[] Cnb)
        {

            double si = Math.Sin(att.Pitch);
            double ci = Math.Cos(att.Pitch);
            double sj = Math.Sin(att.Roll);
            double cj = Math.Cos(att.Roll);
            double sh = Math.Sin(att.Yaw);
            double ch = Math.Cos(att.Yaw);

            Cnb[0] = cj * ch - si * sj * sh;
            Cnb[1] = -ci * sh;
            Cnb[2] = sj * ch + si * cj * sh;

            Cnb[3] = cj * sh + si * sj * ch;
            Cnb[4] = ci * ch;
            Cnb[5] = sj * sh - si * cj * ch;

            Cnb[6] = -ci * sj;
            Cnb[7] = si;
            Cnb[8] = ci * cj;
        }


        /// <summary>
        /// Row-major 3x3 product mtmp = mat1 × mat2, where entry [r*3+c] is row r of mat1 dotted
        /// with column c of mat2. mtmp must be a separate 9-element array, because writing into
        /// mat1 or mat2 would corrupt values that later lines still read.
        /// </summary>
        public static void MatMul(double[] mat1, double[] mat2, ref double[] mtmp)
        {
            mtmp[0] = mat1[0] * mat2[0] + mat1[1] * mat2[3] + mat1[2] * mat2[6];
            mtmp[1] = mat1[0] * mat2[1] + mat1[1] * mat2[4] + mat1[2] * mat2[7];
            mtmp[2] = mat1[0] * mat2[2] + mat1[1] * mat2[5] + mat1[2] * mat2[8];
            mtmp[3] = mat1[3] * mat2[0] + mat1[4] * mat2[3] + mat1[5] * mat2[6];
            mtmp[4] = mat1[3] * mat2[1] + mat1[4] * mat2[4] + mat1[5] * mat2[7];
            mtmp[5] = mat1[3] * mat2[2] + mat1[4] * mat2[5] + mat1[5] * mat2[8];
            mtmp[6] = mat1[6] * mat2[0] + mat1[7] * mat2[3] + mat1[8] * mat2[6];
            mtmp[7] = mat1[6] * mat2[1] + mat1[7] * mat2[4] + mat1[8] * mat2[7];
            mtmp[8] = mat1[6] * mat2[2] + mat1[7] * mat2[5] + mat1[8] * mat2[8];
        }

        /// <summary>
        /// Writes the transpose of a row-major 3x3 matrix into output. output must not be mat:
        /// output[1] = mat[3] would otherwise be read back as mat[1] when output[3] is set.
        /// </summary>
        public static void Transponse(double[] mat, ref double[] output)
        {
            output[0] = mat[0];
            output[1] = mat[3];
            output[2] = mat[6];
            output[3] = mat[1];
            output[4] = mat[4];
            output[5] = mat[7];
            output[6] = mat[2];
            output[7] = mat[5];
            output[8] = mat[8];
        }

        /// <summary>
        /// Row-major 3x3 matrix times a 3-vector, where output[r] is row r of mat3 dotted with v.
        /// output must not be v, since output[0] is overwritten before v[0] is read again for rows
        /// 1 and 2.
        /// </summary>
        public static void Multiply(double[] mat3, double[] v, ref double[] output)
        {
            output[0] = mat3[0] * v[0] + mat3[1] * v[1] + mat3[2] * v[2];
            output[1] = mat3[3] * v[0] + mat3[4] * v[1] + mat3[5] * v[2];
            output[2] = mat3[6] * v[0] + mat3[7] * v[1] + mat3[8] * v[2];

        }
        /// <summary>
        /// Shifts the yaw by the change in Y-axis azimuth: the result is CastAzimuth(decYaw +
        /// nowYAzimuth - decYAzimuth). Example: decYAzimuth 10, decYaw 100 and nowYAzimuth 25 give
        /// CastAzimuth(115).
        /// </summary>
        public static double CalYaw(double decYAzimuth, double decYaw, double nowYAzimuth)
        {
            double preYAzimuth = decYAzimuth;
            //昨天的Y轴朝向方位角
            double currYAzimuth = nowYAzimuth;
            //今天的Y轴朝向方位角
            double preYaw = decYaw;
            //昨天的Yaw旋转角

            double target = AngCoordCaculater.CastAzimuth(preYaw + (currYAzimuth - preYAzimuth));
            return target;
        }

        /// <summary>
        /// Reads flat indices 7, 6, 8, 1 and 4, which are [2,1], [2,0], [2,2], [0,1] and [1,1] in
        /// row-major order, the same elements the Matrix overload picks.
        /// </summary>
        public static Att Cnb2Att(double[] cnb)
        {
            return Cnb2Att(cnb[7], cnb[6], cnb[8], cnb[1], cnb[4]);
        }

        public static Att Cnb2Att(MathNet.Numerics.LinearAlgebra.Matrix<double> Cnb)
        {
            double Cnbe21 = Cnb[2, 1];
            double Cnbe20 = Cnb[2, 0];
            double Cnbe22 = Cnb[2, 2];
            double Cnbe01 = Cnb[0, 1];
            double Cnbe11 = Cnb[1, 1];

            return Cnb2Att(Cnbe21, Cnbe20, Cnbe22, Cnbe01, Cnbe11);
        }

        /// <summary>
        /// Inverts a2mat. Pitch = asin(C21), since C21 = sin pitch. Roll = atan2(-C20, C22) =
        /// atan2(ci·sj, ci·cj), and Yaw = atan2(-C01, C11) = atan2(ci·sh, ci·ch). Example: pitch 0,
        /// roll 0, yaw π/2 gives C01 = -1 and C11 = 0, so Yaw = atan2(1, 0) = π/2.
        /// </summary>
        private static Att Cnb2Att(double Cnbe21, double Cnbe20, double Cnbe22, double Cnbe01, double Cnbe11)
        {
            return new Att()
            {
                Pitch = asinEx(Cnbe21),
                Roll = atan2Ex(-Cnbe20, Cnbe22),
                Yaw = atan2Ex(-Cnbe01, Cnbe11)
            };
        }
        /// <summary>
        /// Clamps the argument to [-1, 1] first, so a rounding overshoot such as 1.0000000001 gives
        /// π/2 instead of NaN from Math.Asin.
        /// </summary>
        public static double asinEx(double x)
        {

            return Math.Asin(range(x, -1, 1));


        }

        /// <summary>
        /// Clamps val into [minVal, maxVal]. A NaN val fails both comparisons and is returned
        /// unchanged.
        /// </summary>
        private static double range(double val, double minVal, double maxVal)
        {
            double result;

            if (val < minVal)
            {
                result = minVal;
            }
            else if (val > maxVal)
            {
                result = maxVal;
            }
            else
            {
                result = val;
            }

            return result;
        }

        /// <summary>
        /// A NaN in either argument gives 0, and so do two zero arguments. The NaN check must come
        /// first because Math.Sign throws ArithmeticException on NaN. Math.Sign also treats -0.0 as
        /// zero, so signed-zero pairs for which Math.Atan2 would return ±π give 0 here.
        /// </summary>
        private static double atan2Ex(double y, double x)
        {

            if (double.IsNaN(y) || double.IsNaN(x))
            {
                return 0;
            }
            else
            {
                double result;
                if (Math.Sign(y) == 0 && Math.Sign(x) == 0)
                {
                    result = 0;
                }
                else
                {
                    result = Math.Atan2(y, x);
                }
                return result;
            }
        }

    }
}
