/*
 * Holds an end point and two control points for a Bezier curve, with fields kept in sequential
 * memory order.
 */
using System.Runtime.InteropServices;
using UnityEngine;

[StructLayout(LayoutKind.Sequential)]
public struct ccBezierConfig
{
	public Vector3 endPoint;
	public Vector3 controlPoint_1;
	public Vector3 controlPoint_2;
}
