/*
 * Static 2D helpers for pose keypoints, covering segment intersection and rough head angles in
 * degrees from face or eye landmarks. They keep no state.
 */
using Unity.Collections;
using Unity.Mathematics;
using UnityEngine;
using Components;
using Components.Framework;
using Components.Extensions;


	public class FastPose:IUtility, IBelongToArchitecture
	{
		public static Vector3 GetIntersection(Vector3 lineAStart, Vector3 lineAEnd, Vector3 lineBStart, Vector3 lineBEnd)
	    {
		    var Ax = lineAStart.x;
		    var Ay = lineAStart.y;
		    var Bx = lineAEnd.x;
		    var By = lineAEnd.y;
		    var Cx = lineBStart.x;
		    var Cy = lineBStart.y;
		    var Dx = lineBEnd.x;
		    var Dy = lineBEnd.y;

		    // Only x and y are used, and "no intersection" is reported as Vector3.zero, also when
		    // the crossing lies outside either segment.
		    if (Ax == Bx && Cx == Dx && Ax == Cx)
		        return Vector3.zero;
            
		    if (Ay == By && Cy == Dy && Ay == Cy)
			    return Vector3.zero;

		    if (Ax == Bx && Cx == Dx)
		        return Vector3.zero;

		    if (Ay == By && Cy == Dy)
                return Vector3.zero;
            
		    float X, Y;
		    // A vertical segment has no slope, so X comes from it and Y from the other line's y =
		    // kx + b.
		    if (Ax == Bx)
		    {
		        var k2 = (Dy - Cy) / (Dx - Cx);
		        var b2 = -k2 * Cx + Cy;
		        X = Ax;
		        Y = b2 + k2 * Ax;
		    }
		    else if(Cx == Dx)
		    {
                var k1 = (By - Ay) / (Bx - Ax);
		        var b1 = -k1 * Ax + Ay;
		        X = Cx;
		        Y = b1 + k1 * Cx;
            }
		    else
		    {
                var k1 = (By - Ay) / (Bx - Ax);
		        var b1 = -k1 * Ax + Ay;
		        var k2 = (Dy - Cy) / (Dx - Cx);
		        var b2 = -k2 * Cx + Cy;
		        // For example, (0,0)-(2,2) against (0,2)-(2,0) gives k1 1, b1 0, k2 -1, b2 2, so X
		        // = 1 and Y = 1.
		        X = (b1 - b2) / (k2 - k1);
		        Y = b2 + k2 * X;
            }
		    if (IsInsideLine(lineAStart, lineAEnd, X, Y) && IsInsideLine(lineBStart, lineBEnd, X, Y))
		        return new Vector3(X, Y, 0);
		    return Vector3.zero;
	    }

	    public static bool IsInsideLine(Vector3 start, Vector3 end, float x, float y)
	    {
	        // Inclusive bounding-box test that accepts either endpoint order.
	        return ((x >= start.x && x <= end.x) || (x >= end.x && x <= start.x))
	               && ((y >= start.y && y <= end.y) || (y >= end.y && y <= start.y));
	    }


	    /// <summary>
	    /// 计算人体偏转角
	    /// </summary>
	    /// <param name="center">鼻子关键点坐标</param>
	    /// <param name="left">左眼关键点坐标</param>
	    /// <param name="right">右眼关键点坐标</param>
	    public static Vector2 getYawPitch(Vector2 center, Vector2 left, Vector2 right)
	    {
		    Vector2 point = center.Point2line(left, right);
		    var halfDis = (left - right).magnitude / 2;
		    var leftDis = (left - point).magnitude;
		    // Yaw is the offset of the point from Point2line relative to half the eye distance; at
		    // the midpoint it truncates to (int)0.7037 = 0.
		    var yaw = (int)((halfDis - leftDis) / halfDis * 71.58f + 0.7037f);
		    var centerDis = (center - point).magnitude;

		    // Distance is signed by the nose's side in y, so zero distance gives pitch (int)18.97
		    // = 18.
		    if (center.y < point.y)
		    {
			    centerDis = -centerDis;
		    }

		    var pitch = (int) (1.497f * centerDis + 18.97f);
		    return new Vector2(yaw, pitch);
	    }

	    /// <summary>
	    /// 计算Yaw角
	    /// </summary>
	    public static float getYaw(float noseX, float faceX, float faceWidth) 
	    {
	        return Mathf.Sin((noseX - faceX) / (faceWidth * 0.5f)) * 180 / 3.1415925f;
        }
	
	    /// <summary>
	    /// 计算Roll角
	    /// </summary>
	    public static float getRoll(Vector2 leftEye, Vector2 rightEye) 
	    {
            Vector2 xy = rightEye - leftEye;
	        // Guards the division, e.g. an eye difference of (1,1) gives 45 degrees.
	        if (Mathf.Abs(xy.x) < 1e-07f)
	        {
		        return 0.0f;
	        }
	        return Mathf.Atan(xy.y / xy.x) * 180 / 3.1415925f;
        }
	
	    /// <summary>
	    /// 计算Pitch角
	    /// </summary>
	    public static float getPitch(float noseY, float faceY, float faceHigh) 
	    {
	        return Mathf.Sin((faceY - noseY) / (faceHigh * 0.3f)) * 180 / 3.1415925f;
	    }
    }
