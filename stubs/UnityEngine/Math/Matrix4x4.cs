// Stand-in for the Unity engine (UnityEngine): the Matrix4x4 transform matrix. Own code written from the game's callers.
using System;
using System.Globalization;

namespace UnityEngine
{
    /// <summary>
    /// 4x4 matrix, field mRC is row R, column C. Points are column vectors (M * v), so the
    /// translation sits in column 3, and the flat index is row + column * 4 as in Unity.
    /// </summary>
    [Serializable]
    public struct Matrix4x4 : IEquatable<Matrix4x4>
    {
        public float m00, m10, m20, m30;
        public float m01, m11, m21, m31;
        public float m02, m12, m22, m32;
        public float m03, m13, m23, m33;

        public float this[int row, int column]
        {
            get => this[row + column * 4];
            set => this[row + column * 4] = value;
        }

        public float this[int index]
        {
            get
            {
                switch (index)
                {
                    case 0: return m00; case 1: return m10; case 2: return m20; case 3: return m30;
                    case 4: return m01; case 5: return m11; case 6: return m21; case 7: return m31;
                    case 8: return m02; case 9: return m12; case 10: return m22; case 11: return m32;
                    case 12: return m03; case 13: return m13; case 14: return m23; case 15: return m33;
                    default: throw new IndexOutOfRangeException("Invalid matrix index!");
                }
            }
            set
            {
                switch (index)
                {
                    case 0: m00 = value; break; case 1: m10 = value; break; case 2: m20 = value; break; case 3: m30 = value; break;
                    case 4: m01 = value; break; case 5: m11 = value; break; case 6: m21 = value; break; case 7: m31 = value; break;
                    case 8: m02 = value; break; case 9: m12 = value; break; case 10: m22 = value; break; case 11: m32 = value; break;
                    case 12: m03 = value; break; case 13: m13 = value; break; case 14: m23 = value; break; case 15: m33 = value; break;
                    default: throw new IndexOutOfRangeException("Invalid matrix index!");
                }
            }
        }

        public static Matrix4x4 zero => new Matrix4x4();
        public static Matrix4x4 identity => new Matrix4x4 { m00 = 1f, m11 = 1f, m22 = 1f, m33 = 1f };

        /// <summary>
        /// Unity's Matrix4x4 also has a constructor taking four column vectors, GetRow, SetColumn,
        /// SetRow, MultiplyPoint, determinant and builders such as Translate, Scale, Perspective
        /// and Ortho; this stub defines none of them, so callers of those members will not compile
        /// against it.
        /// </summary>
        public Vector4 GetColumn(int index) => new Vector4(this[0, index], this[1, index], this[2, index], this[3, index]);

        // ---- builders ----

        public static Matrix4x4 Rotate(Quaternion q)
        {
            float x = q.x * 2f, y = q.y * 2f, z = q.z * 2f;
            float xx = q.x * x, yy = q.y * y, zz = q.z * z;
            float xy = q.x * y, xz = q.x * z, yz = q.y * z;
            float wx = q.w * x, wy = q.w * y, wz = q.w * z;
            return new Matrix4x4
            {
                m00 = 1f - (yy + zz), m01 = xy - wz, m02 = xz + wy,
                m10 = xy + wz, m11 = 1f - (xx + zz), m12 = yz - wx,
                m20 = xz - wy, m21 = yz + wx, m22 = 1f - (xx + yy),
                m33 = 1f,
            };
        }

        /// <summary>Translation * Rotation * Scale: scales first, then rotates, then moves.</summary>
        public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
        {
            var m = Rotate(q);
            m.m00 *= s.x; m.m10 *= s.x; m.m20 *= s.x;
            m.m01 *= s.y; m.m11 *= s.y; m.m21 *= s.y;
            m.m02 *= s.z; m.m12 *= s.z; m.m22 *= s.z;
            m.m03 = pos.x; m.m13 = pos.y; m.m23 = pos.z;
            return m;
        }

        // ---- derived values ----

        public Matrix4x4 transpose => Transpose(this);
        public static Matrix4x4 Transpose(Matrix4x4 m)
        {
            var r = new Matrix4x4();
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                    r[i, j] = m[j, i];
            return r;
        }

        public Matrix4x4 inverse => Inverse(this);
        /// <summary>General inverse; a singular matrix gives the zero matrix.</summary>
        public static Matrix4x4 Inverse(Matrix4x4 m)
        {
            Cofactors(m, out var c);
            double det = m.m00 * c[0] + m.m01 * c[1] + m.m02 * c[2] + m.m03 * c[3];
            if (det == 0 || double.IsNaN(det)) return zero;
            var r = new Matrix4x4();
            for (int i = 0; i < 16; i++) r[i] = (float)(c[i] / det);
            return r;
        }

        // Adjugate in the flat layout: adj[row + col*4] = adj(m)[row, col], the (col, row) cofactor.
        private static void Cofactors(Matrix4x4 m, out double[] adj)
        {
            double a0 = m.m00, a1 = m.m01, a2 = m.m02, a3 = m.m03;
            double b0 = m.m10, b1 = m.m11, b2 = m.m12, b3 = m.m13;
            double c0 = m.m20, c1 = m.m21, c2 = m.m22, c3 = m.m23;
            double d0 = m.m30, d1 = m.m31, d2 = m.m32, d3 = m.m33;
            // 2x2 minors of the bottom two rows and of the top two rows.
            double s0 = c0 * d1 - c1 * d0, s1 = c0 * d2 - c2 * d0, s2 = c0 * d3 - c3 * d0;
            double s3 = c1 * d2 - c2 * d1, s4 = c1 * d3 - c3 * d1, s5 = c2 * d3 - c3 * d2;
            double t0 = a0 * b1 - a1 * b0, t1 = a0 * b2 - a2 * b0, t2 = a0 * b3 - a3 * b0;
            double t3 = a1 * b2 - a2 * b1, t4 = a1 * b3 - a3 * b1, t5 = a2 * b3 - a3 * b2;
            var r = new double[16];
            // Row 0 of the adjugate.
            r[0] = b1 * s5 - b2 * s4 + b3 * s3;
            r[4] = -(a1 * s5 - a2 * s4 + a3 * s3);
            r[8] = d1 * t5 - d2 * t4 + d3 * t3;
            r[12] = -(c1 * t5 - c2 * t4 + c3 * t3);
            // Row 1.
            r[1] = -(b0 * s5 - b2 * s2 + b3 * s1);
            r[5] = a0 * s5 - a2 * s2 + a3 * s1;
            r[9] = -(d0 * t5 - d2 * t2 + d3 * t1);
            r[13] = c0 * t5 - c2 * t2 + c3 * t1;
            // Row 2.
            r[2] = b0 * s4 - b1 * s2 + b3 * s0;
            r[6] = -(a0 * s4 - a1 * s2 + a3 * s0);
            r[10] = d0 * t4 - d1 * t2 + d3 * t0;
            r[14] = -(c0 * t4 - c1 * t2 + c3 * t0);
            // Row 3.
            r[3] = -(b0 * s3 - b1 * s1 + b2 * s0);
            r[7] = a0 * s3 - a1 * s1 + a2 * s0;
            r[11] = -(d0 * t3 - d1 * t1 + d2 * t0);
            r[15] = c0 * t3 - c1 * t1 + c2 * t0;
            adj = r;
        }

        // ---- application ----

        /// <summary>Affine transform of a point (ignores the projective row).</summary>
        public Vector3 MultiplyPoint3x4(Vector3 p) => new Vector3(
            m00 * p.x + m01 * p.y + m02 * p.z + m03,
            m10 * p.x + m11 * p.y + m12 * p.z + m13,
            m20 * p.x + m21 * p.y + m22 * p.z + m23);

        /// <summary>Transforms a direction (no translation).</summary>
        public Vector3 MultiplyVector(Vector3 v) => new Vector3(
            m00 * v.x + m01 * v.y + m02 * v.z,
            m10 * v.x + m11 * v.y + m12 * v.z,
            m20 * v.x + m21 * v.y + m22 * v.z);

        public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b)
        {
            var r = new Matrix4x4();
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                    r[i, j] = a[i, 0] * b[0, j] + a[i, 1] * b[1, j] + a[i, 2] * b[2, j] + a[i, 3] * b[3, j];
            return r;
        }

        public bool Equals(Matrix4x4 other) =>
            GetColumn(0).Equals(other.GetColumn(0)) && GetColumn(1).Equals(other.GetColumn(1)) &&
            GetColumn(2).Equals(other.GetColumn(2)) && GetColumn(3).Equals(other.GetColumn(3));
        public override bool Equals(object other) => other is Matrix4x4 m && Equals(m);
        public override int GetHashCode() =>
            GetColumn(0).GetHashCode() ^ (GetColumn(1).GetHashCode() << 2) ^ (GetColumn(2).GetHashCode() >> 2) ^ (GetColumn(3).GetHashCode() >> 1);

        public override string ToString() => ToString("F5");
        public string ToString(string format)
        {
            var sb = new System.Text.StringBuilder();
            for (int r = 0; r < 4; r++)
                sb.Append(string.Join("\t", this[r, 0].ToString(format, CultureInfo.InvariantCulture), this[r, 1].ToString(format, CultureInfo.InvariantCulture),
                    this[r, 2].ToString(format, CultureInfo.InvariantCulture), this[r, 3].ToString(format, CultureInfo.InvariantCulture))).Append('\n');
            return sb.ToString();
        }
    }
}
