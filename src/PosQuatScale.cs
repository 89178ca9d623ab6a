using System;
using UnityEngine;

/// <summary>
/// Defines a particular format for representing a transform.
/// Primarily for use with custom transform types. This format represents the following
/// formula:
/// TransformedPoint = Translation * (Orientation * (point * Scale));
/// </summary>
public struct PosQuatScale
{
    /// <summary>
    /// Constructs a transform state.
    /// </summary>
    /// <param name="position">Translation to use in the transform state.</param>
    /// <param name="orientation">Orientation to use in the transform state.</param>
    /// <param name="scale">Scale to use in the transform state.</param>
    public PosQuatScale(Vector3 position, Quaternion orientation, Vector3 scale)
    {
        this.position = position;
        this.orientation = orientation;
        this.scale = scale;
    }

    /// <summary>
    /// The transform applies scale, then rotation, then translation. A default-constructed value
    /// has a zero quaternion and zero scale, so use Identity for a neutral transform.
    /// </summary>
    private Vector3 position;
    private Quaternion orientation;
    private Vector3 scale;
    /// <summary>
    /// Identity returns a copy of this struct, so callers cannot alter the shared value.
    /// </summary>
    private static PosQuatScale identity = new PosQuatScale(Vector3.zero, Quaternion.identity, Vector3.one);

    /// <summary>
    /// Translation to use in the transform state.
    /// </summary>
    public Vector3 Position
    {
        get { return position; }
        set { position = value; }
    }

    /// Orientation to use in the transform state
    public Quaternion Orientation
    {
        get { return orientation; }
        set { orientation = value; }
    }

    ///Scale to use in the transform state. 
    public Vector3 Scale
    {
        get { return scale; }
        set { scale = value; }
    }

    public Matrix4x4 Matrix
    {
        get { return Matrix4x4.TRS(position, orientation, scale); }
    }

    public static PosQuatScale Identity
    {
        get { return identity; }
    }

    /// <summary>
    /// Constructs a new transform state based on the given matrix.
    /// </summary>
    /// <param name="matrix">Matrix to use in constructing the transform state.</param>
    /// <returns>Transform state constructed from the matrix.</returns>
    public static PosQuatScale CreateFromMatrix(Matrix4x4 matrix)
    {
        PosQuatScale outState;
        CreateFromMatrix(ref matrix, out outState);
        return outState;
    }

    /// <summary>
    /// Populates the given transform state out parameter based on the given matrix.
    /// </summary>
    /// <param name="matrix">Matrix to use in constructing the transform state.</param>
    /// <param name="result">TransformState populated by the matrix data.</param>
    public static void CreateFromMatrix(ref Matrix4x4 matrix, out PosQuatScale result)
    {
        // In a TRS matrix, column 3 holds the translation.
        result.position = matrix.GetColumn(3);
        // Columns 2 and 1 are the scaled forward and up axes. This expects a matrix without shear
        // or mirroring, because column lengths are always positive.
        result.orientation = Quaternion.LookRotation(matrix.GetColumn(2), matrix.GetColumn(1));
        result.scale = new Vector3(matrix.GetColumn(0).magnitude, matrix.GetColumn(1).magnitude, matrix.GetColumn(2).magnitude);
    }

    /// <summary>
    /// Constructs a new transform state based on the given transform.
    /// </summary>
    /// <param name="transform">Transform to use in constructing the transform state.</param>
    /// <param name="local">True to construct with the transform's local matrix, false to use its world matrix.</param>
    /// <returns>Transform state constructed from the transform.</returns>
    public static PosQuatScale CreateFromTransform(Transform transform, bool local)
    {
        PosQuatScale outState;
        CreateFromTransform(ref transform, local, out outState);
        return outState;
    }

    /// <summary>
    /// Populates the given transform state out parameter based on the given transform.
    /// </summary>
    /// <param name="transform">Transform to use in constructing the transform state.</param>
    /// <param name="local">True to construct with the transform's local position and orientation, false to use its world position and orientation.</param>
    /// <param name="result">TransformState populated by the matrix data.</param>
    public static void CreateFromTransform(ref Transform transform, bool local, out PosQuatScale result)
    {
        if (local)
        {
            result.position = transform.localPosition;
            result.orientation = transform.localRotation;
        }
        else
        {
            result.position = transform.position;
            result.orientation = transform.rotation;
        }
        // The world state takes the world scale.
        result.scale = local ? transform.localScale : transform.lossyScale;
    }

    /// <summary>
    /// Inverts a TransformState.
    /// </summary>
    /// <param name="posQuatScale">TransformState to invert.</param>
    /// <returns>The inverted TransformState.</returns>
    public static PosQuatScale Invert(PosQuatScale posQuatScale)
    {
        PosQuatScale result;
        Invert(ref posQuatScale, out result);
        return result;
    }

    /// <summary>
	/// Inverts a ref state (out)
    /// </summary>
    /// <param name="posQuatScale">TransformState to invert.</param>
    /// <param name="result">The inverted TransformState.</param>
    public static void Invert(ref PosQuatScale posQuatScale, out PosQuatScale result)
    {
        // The orientation is inverted first because the position uses it. With p = (1,0,0) and 90
        // degrees about z, the result position is (0,1,0).
        result.orientation = Quaternion.Inverse(posQuatScale.orientation);
        result.scale = new Vector3(1f / posQuatScale.scale.x, 1f / posQuatScale.scale.y, 1f / posQuatScale.scale.z);
        result.position = -Vector3.Scale(result.scale, result.orientation * posQuatScale.position);
    }

    public static PosQuatScale Multiply(PosQuatScale left, PosQuatScale right)
    {
        PosQuatScale result;
        Multiply(ref left, ref right, out result);
        return result;
    }

    /// <param name="left">Multiplicand TransformState.</param>
    /// <param name="right">Multiplier TransformState.</param>
    /// <param name="result">Product of the two TransformStates.</param>
    public static void Multiply(ref PosQuatScale left, ref PosQuatScale right, out PosQuatScale result)
    {
        // left is applied first, then right. The * operator uses this same order, which is the
        // reverse of Matrix4x4 products, where the right factor applies first.
        Vector3 temp = right.orientation * Vector3.Scale(right.scale, left.position);
        result.position = temp + right.position;
        result.orientation = right.orientation * left.orientation;
        result.scale.x = left.scale.x * right.scale.x;
        result.scale.y = left.scale.y * right.scale.y;
        result.scale.z = left.scale.z * right.scale.z;
    }

    /// <summary>
    /// Transforms a Vector using a TransformState.
    /// </summary>
    /// <param name="position">Vector to transform.</param>
    /// <param name="posQuatScale">TransformState to transform by.</param>
    /// <returns>The transformed vector.</returns>
    public static Vector3 Transform(Vector3 position, PosQuatScale posQuatScale)
    {
        Vector3 result;
        Transform(ref position, ref posQuatScale, out result);
        return result;
    }

    /// <summary>
    /// Transforms a Vector using a TransformState (out).
    /// </summary>
    /// <param name="position">Vector to transform.</param>
    /// <param name="posQuatScale">TransformState to transform by.</param>
    /// <param name="result">Transformed vector.</param>
    public static void Transform(ref Vector3 position, ref PosQuatScale posQuatScale, out Vector3 result)
    {
        Vector3 transformedPoint = position;
        transformedPoint.x *= posQuatScale.scale.x;
        transformedPoint.y *= posQuatScale.scale.y;
        transformedPoint.z *= posQuatScale.scale.z;

        // Matches Matrix.MultiplyPoint for the same state: scale, rotate, then translate.
        transformedPoint = posQuatScale.orientation * transformedPoint;

        result = transformedPoint + posQuatScale.position;
    }

    /// <summary>
    /// Transforms a normal using a TransformState.
    /// </summary>
    /// <param name="normal">Normal to transform.</param>
    /// <param name="posQuatScale">TransformState to transform by.</param>
    /// <returns>The transformed normal.</returns>
    public static Vector3 TransformNormal(Vector3 normal, PosQuatScale posQuatScale)
    {
        Vector3 result;
        TransformNormal(ref normal, ref posQuatScale, out result);
        return result;
    }

    /// <summary>
    /// Transforms a normal using a TransformState (out).
    /// </summary>
    /// <param name="normal">Normal to transform.</param>
    /// <param name="posQuatScale">TransformState to transform by.</param>
    /// <param name="result">Transformed normal.</param>
    public static void TransformNormal(ref Vector3 normal, ref PosQuatScale posQuatScale, out Vector3 result)
    {
        Vector3 transformedPoint = normal;
        transformedPoint.x *= posQuatScale.scale.x;
        transformedPoint.y *= posQuatScale.scale.y;
        transformedPoint.z *= posQuatScale.scale.z;

        // No translation is applied, and the result is not renormalised.
        result = posQuatScale.orientation * transformedPoint;
    }

    /// <summary>
    /// Interpolate between two transform states.
    /// </summary>
    /// <param name="left">Left state.</param>
    /// <param name="right">Right state.</param>
    /// <param name="t">Interpolation value.</param>
    /// <param name="result">Interpolated state.</param>
    public static void Lerp(ref PosQuatScale left, ref PosQuatScale right, float t, out PosQuatScale result)
    {
        // q and -q are the same rotation. Negating when the dot product is below zero makes the
        // interpolation take the arc shorter than 180 degrees. Quaternion.Lerp clamps t to 0..1
        // while position and scale below do not, so t outside that range extrapolates only
        // position and scale.
        Quaternion rightQuat = right.Orientation;

        if (Quaternion.Dot(left.Orientation, right.Orientation) < 0.0f)
        {
            // Ensure take shortest path
            rightQuat.Set(-rightQuat.x,
                        -rightQuat.y,
                        -rightQuat.z,
                        -rightQuat.w);
        }

        // Interpolate orientation
        result.orientation = Quaternion.Lerp(left.Orientation, rightQuat, t);

        // Normalize
        float norm = (float)Math.Sqrt(result.orientation.x * result.orientation.x +
                                    result.orientation.y * result.orientation.y +
                                    result.orientation.z * result.orientation.z +
                                    result.orientation.w * result.orientation.w);
        // The length is positive here because both quaternions lie in the same hemisphere after
        // the sign check.
        float invnorm = 1.0f / norm;
        result.orientation.x = result.orientation.x * invnorm;
        result.orientation.y = result.orientation.y * invnorm;
        result.orientation.z = result.orientation.z * invnorm;
        result.orientation.w = result.orientation.w * invnorm;

        // Interpolate position
        result.position = left.Position * (1.0f - t) + right.Position * t;

        // Scale is interpolated per component, with no clamping of t.
        result.scale = left.Scale * (1.0f - t) + right.Scale * t;
    }

    /// <summary>
    /// Interpolate between two transform states.
    /// </summary>
    /// <param name="left">Left state.</param>
    /// <param name="right">Right state.</param>
    /// <param name="t">Interpolation value.</param>
    /// <param name="result">Interpolated state.</param>
    public static void Slerp(ref PosQuatScale left, ref PosQuatScale right, float t, out PosQuatScale result)
    {
        // Unlike Lerp, no hemisphere check is made before interpolating.
        result.orientation = Quaternion.Slerp(left.Orientation, right.Orientation, t);

        // Normalize
        float norm = (float)Math.Sqrt(result.orientation.x * result.orientation.x +
                                    result.orientation.y * result.orientation.y +
                                    result.orientation.z * result.orientation.z +
                                    result.orientation.w * result.orientation.w);
        float invnorm = 1.0f / norm;
        result.orientation.x = result.orientation.x * invnorm;
        result.orientation.y = result.orientation.y * invnorm;
        result.orientation.z = result.orientation.z * invnorm;
        result.orientation.w = result.orientation.w * invnorm;

        // Interpolate position
        result.position = left.Position * (1.0f - t) + right.Position * t;

        result.scale = left.Scale * (1.0f - t) + right.Scale * t;
    }

    public static PosQuatScale operator *(PosQuatScale left, PosQuatScale right)
    {
        PosQuatScale result;
        Multiply(ref left, ref right, out result);
        return result;
    }
}
