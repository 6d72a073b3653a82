/*
 * Defines small serializable point classes holding float or int components. Static helpers convert
 * single Unity vectors, lists and arrays to and from the float versions. Every conversion builds
 * new objects and new lists, so later edits to the result leave the source unchanged. Because the
 * points are classes rather than structs, they are shared by reference when assigned or stored.
 */
using UnityEngine;

namespace Renvevo.Utilities
{
    [System.Serializable]
    public class Point2f
    {
        public float x;
        public float y;

        /// <summary>
        /// An explicit parameterless constructor is needed because declaring the two-argument one
        /// removes the implicit default constructor; it leaves both components at zero.
        /// </summary>
        public Point2f()
        {

        }

        public Point2f(float val_x, float val_y)
        {
            x = val_x;
            y = val_y;
        }

        /// <summary>
        /// A single Vector2 maps x to x and y to y, so (1.5, -2) becomes a Point2f with x 1.5 and y
        /// -2.
        /// </summary>
        public static Point2f VectorToPoint(Vector2 val_vector2)
        {
            return (new Point2f(val_vector2.x, val_vector2.y));
        }

        /// <summary>
        /// Walks the list in order, so the result has the same count and index order. An empty list
        /// gives an empty list, and a null list throws on Count.
        /// </summary>
        public static System.Collections.Generic.List<Point2f> VectorToPoint(System.Collections.Generic.List<Vector2> val_vector2)
        {
            System.Collections.Generic.List<Point2f> val_point2f = new System.Collections.Generic.List<Point2f>();
            for (int i = 0; i < val_vector2.Count; ++i)
            {
                val_point2f.Add(new Point2f(val_vector2[i].x, val_vector2[i].y));
            }
            return val_point2f;
        }

        /// <summary>
        /// Same conversion for arrays; the result is a List rather than an array.
        /// </summary>
        public static System.Collections.Generic.List<Point2f> VectorToPoint(Vector2[] val_vector2)
        {
            System.Collections.Generic.List<Point2f> val_point2f = new System.Collections.Generic.List<Point2f>();
            for (int i = 0; i < val_vector2.Length; ++i)
            {
                val_point2f.Add(new Point2f(val_vector2[i].x, val_vector2[i].y));
            }
            return val_point2f;
        }

        /// <summary>
        /// Returns a Vector2 value, so changing it later does not affect the Point2f.
        /// </summary>
        public static Vector2 PointToVector(Point2f val_point2f)
        {
            return (new Vector2(val_point2f.x, val_point2f.y));
        }

        /// <summary>
        /// Keeps count and order like the list version above; a null element throws when its x is
        /// read.
        /// </summary>
        public static System.Collections.Generic.List<Vector2> PointToVector(System.Collections.Generic.List<Point2f> val_point2f)
        {
            System.Collections.Generic.List<Vector2> val_vector2 = new System.Collections.Generic.List<Vector2>();
            for (int i = 0; i < val_point2f.Count; ++i)
            {
                val_vector2.Add(new Vector2(val_point2f[i].x, val_point2f[i].y));
            }
            return val_vector2;
        }

        /// <summary>
        /// Array counterpart of the list conversion, likewise returning a List.
        /// </summary>
        public static System.Collections.Generic.List<Vector2> PointToVector(Point2f[] val_point2f)
        {
            System.Collections.Generic.List<Vector2> val_vector2 = new System.Collections.Generic.List<Vector2>();
            for (int i = 0; i < val_point2f.Length; ++i)
            {
                val_vector2.Add(new Vector2(val_point2f[i].x, val_point2f[i].y));
            }
            return val_vector2;
        }
    }

    /// <summary>
    /// Three-component float counterpart of Point2f, with the same constructor rule and the same
    /// conversion overloads against Vector3.
    /// </summary>
    [System.Serializable]
    public class Point3f
    {
        public float x;
        public float y;
        public float z;

        public Point3f()
        {

        }

        public Point3f(float val_x, float val_y, float val_z)
        {
            x = val_x;
            y = val_y;
            z = val_z;
        }

        /// <summary>
        /// (1, 2, 3) becomes a Point3f with x 1, y 2 and z 3; z is kept, unlike in the
        /// two-component helpers.
        /// </summary>
        public static Point3f VectorToPoint(Vector3 val_vector3)
        {
            return (new Point3f(val_vector3.x, val_vector3.y, val_vector3.z));
        }

        /// <summary>
        /// The output keeps the input's count and order; a null list throws.
        /// </summary>
        public static System.Collections.Generic.List<Point3f> VectorToPoint(System.Collections.Generic.List<Vector3> val_vector3)
        {
            System.Collections.Generic.List<Point3f> val_point3f = new System.Collections.Generic.List<Point3f>();
            for (int i = 0; i < val_vector3.Count; ++i)
            {
                val_point3f.Add(new Point3f(val_vector3[i].x, val_vector3[i].y, val_vector3[i].z));
            }
            return val_point3f;
        }

        public static System.Collections.Generic.List<Point3f> VectorToPoint(Vector3[] val_vector3)
        {
            System.Collections.Generic.List<Point3f> val_point3f = new System.Collections.Generic.List<Point3f>();
            for (int i = 0; i < val_vector3.Length; ++i)
            {
                val_point3f.Add(new Point3f(val_vector3[i].x, val_vector3[i].y, val_vector3[i].z));
            }
            return val_point3f;
        }

        public static Vector3 PointToVector(Point3f val_point3f)
        {
            return (new Vector3(val_point3f.x, val_point3f.y, val_point3f.z));
        }

        public static System.Collections.Generic.List<Vector3> PointToVector(System.Collections.Generic.List<Point3f> val_point3f)
        {
            System.Collections.Generic.List<Vector3> val_vector3 = new System.Collections.Generic.List<Vector3>();
            for (int i = 0; i < val_point3f.Count; ++i)
            {
                val_vector3.Add(new Vector3(val_point3f[i].x, val_point3f[i].y, val_point3f[i].z));
            }
            return val_vector3;
        }

        public static System.Collections.Generic.List<Vector3> PointToVector(Point3f[] val_point3f)
        {
            System.Collections.Generic.List<Vector3> val_vector3 = new System.Collections.Generic.List<Vector3>();
            for (int i = 0; i < val_point3f.Length; ++i)
            {
                val_vector3.Add(new Vector3(val_point3f[i].x, val_point3f[i].y, val_point3f[i].z));
            }
            return val_vector3;
        }
    }

    /// <summary>
    /// Integer points have no conversion helpers here, and their parameterless constructor leaves
    /// both values at zero.
    /// </summary>
    [System.Serializable]
    public class Point2i
    {
        public int x;
        public int y;

        public Point2i()
        {

        }

        public Point2i(int val_x, int val_y)
        {
            x = val_x;
            y = val_y;
        }
    }

    /// <summary>
    /// Three-component integer point; like Point2i it only stores values.
    /// </summary>
    [System.Serializable]
    public class Point3i
    {
        public int x;
        public int y;
        public int z;

        public Point3i()
        {

        }

        public Point3i(int val_x, int val_y, int val_z)
        {
            x = val_x;
            y = val_y;
            z = val_z;
        }
    }
}
