/*
 * Angle and ellipse geometry helpers: degree and radian conversion, points on an ellipse from an
 * angle, and how far a point lies inside an ellipse. NudgeRectangleOutOfOverlap runs
 * EllipseBoundaryDistance once per rectangle corner, and OffsetPointByAngle feeds both the rounded
 * variant and SnapAngleToEdge.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
namespace SysaVo.WinForms.Internal.Vector
{
  internal static class VectorUtils2
  {
    public const double Tolerance = 1E-13;

    /// <summary>
    /// Adding a tiny amount before flooring lets values just under a whole number from rounding
    /// error floor up, so 2.9999999999999996 gives 3 while 2.9 still gives 2.
    /// </summary>
    public static double FloorWithTolerance(double value)
    {
      return Math.Floor(value + 1E-13);
    }

    /// <summary>
    /// Brings the angle into [0, 360) by whole turns, so -30 becomes 330 and 720 becomes 0.
    /// </summary>
    public static void NormalizeAngle(ref double angle)
    {
      while (angle >= 360.0)
        angle -= 360.0;
      while (angle < 0.0)
        angle += 360.0;
    }

    public static double DegreesToRadians(double degrees)
    {
      return degrees * Math.PI / 180.0;
    }

    public static double RadiansToDegrees(double radians)
    {
      return radians * 180.0 / Math.PI;
    }

    /// <summary>
    /// Returns the ellipse radius along the ray through the point minus the point's distance from
    /// the center, so a positive result means inside, zero on the edge and negative outside.
    /// </summary>
    public static double EllipseBoundaryDistance(int x, int y, int centerX, int centerY, int radiusX, int radiusY)
    {
      x -= centerX;
      y -= centerY;
      // When the point lies on either axis the slope can't be used, and the radius along that
      // axis is used instead; at the center the larger radius is returned.
      if (x != 0 && y != 0)
      {
        // The polar radius at angle t is rx·ry/sqrt(rx²·sin²t + ry²·cos²t); Atan only yields
        // (-90°, 90°), but sin² and cos² match the opposite quadrant. Example: rx=10, ry=5, point
        // (4,4) gives radius ≈6.32, distance ≈5.66, result ≈0.67.
        double num1 = (double) y / (double) x;
        double num2 = Math.Atan(num1);
        double num3 = Math.Sin(num2);
        double num4 = Math.Cos(num2);
        double num5 = (double) radiusX * (double) radiusX;
        double num6 = (double) radiusY * (double) radiusY;
        return Math.Sqrt(num5 * num6 / (num5 * num3 * num3 + num6 * num4 * num4)) - Math.Sqrt((double) x * (double) x + (double) y * (double) y);
      }
      if (x == 0 && y != 0)
        return (double) radiusY - Math.Abs((double) y);
      if (y == 0 && x != 0)
        return (double) radiusX - Math.Abs((double) x);
      return (double) Math.Max(radiusX, radiusY);
    }

    /// <summary>
    /// If any corner lies outside the ellipse inscribed in ellipseBounds it returns false without
    /// moving anything; otherwise it shifts the rectangle by half the smallest corner clearance
    /// toward angle, in radians.
    /// </summary>
    public static bool NudgeRectangleOutOfOverlap(ref Rectangle rectangle, ref Rectangle ellipseBounds, double angle)
    {
      int halfWidth = ellipseBounds.Width / 2;
      int halfHeight = ellipseBounds.Height / 2;
      int centerX = (ellipseBounds.X + ellipseBounds.Right) / 2;
      int centerY = (ellipseBounds.Y + ellipseBounds.Bottom) / 2;
      double distance = VectorUtils2.EllipseBoundaryDistance(rectangle.Right, rectangle.Y, centerX, centerY, halfWidth, halfHeight);
      if (distance < 0.0)
        return false;
      double minDistance = distance;
      distance = VectorUtils2.EllipseBoundaryDistance(rectangle.Right, rectangle.Bottom, centerX, centerY, halfWidth, halfHeight);
      if (distance < 0.0)
        return false;
      if (distance < minDistance)
        minDistance = distance;
      distance = VectorUtils2.EllipseBoundaryDistance(rectangle.X, rectangle.Bottom, centerX, centerY, halfWidth, halfHeight);
      if (distance < 0.0)
        return false;
      if (distance < minDistance)
        minDistance = distance;
      distance = VectorUtils2.EllipseBoundaryDistance(rectangle.X, rectangle.Y, centerX, centerY, halfWidth, halfHeight);
      if (distance < 0.0)
        return false;
      if (distance < minDistance)
        minDistance = distance;
      // Each step truncates toward zero, so a clearance of 10 at angle 0 moves X by 5, while a
      // clearance under 2 moves nothing.
      rectangle.X += (int) (minDistance * Math.Cos(angle) / 2.0);
      rectangle.Y += (int) (minDistance * Math.Sin(angle) / 2.0);
      return true;
    }

    /// <summary>
    /// The angle is in degrees; x comes from cosine and y from sine, so 90 with radii 10 and 5
    /// around (0,0) gives x≈0, y=5.
    /// </summary>
    public static void OffsetPointByAngle(double angle, int radiusX, int radiusY, int centerX, int centerY, out double x, out double y)
    {
      double num1 = VectorUtils2.DegreesToRadians(angle);
      double num2 = Math.Sin(num1);
      double num3 = Math.Cos(num1);
      if (num2 == 0.0 && num3 == 0.0)
      {
        num2 = 0.0;
        num3 = 1.0;
      }
      y = (double) centerY + (double) radiusY * num2;
      x = (double) centerX + (double) radiusX * num3;
    }

    public static void OffsetPointByAngleRounded(double angle, int radiusX, int radiusY, int centerX, int centerY, out int x, out int y)
    {
      double exactX;
      double exactY;
      VectorUtils2.OffsetPointByAngle(angle, radiusX, radiusY, centerX, centerY, out exactX, out exactY);
      // Adding 0.5 then flooring rounds halves upward: 2.5 gives 3 and -2.5 gives -2.
      y = (int) Math.Floor(exactY + 0.5);
      x = (int) Math.Floor(exactX + 0.5);
    }

    /// <summary>
    /// Takes x before y, unlike Math.Atan2, and returns degrees in (-180, 180].
    /// </summary>
    public static double Atan2Degrees(double x, double y)
    {
      return VectorUtils2.RadiansToDegrees(Math.Atan2(y, x));
    }

    /// <summary>
    /// When the radii differ by more than 2, it returns the true direction of the ellipse point for
    /// this angle; 45 with radii 10 and 5 gives about 26.57. Nearly circular ellipses keep the
    /// angle.
    /// </summary>
    public static double SnapAngleToEdge(double angle, int radiusX, int radiusY)
    {
      if (Math.Abs(radiusX - radiusY) > 2)
      {
        double x;
        double y;
        VectorUtils2.OffsetPointByAngle(angle, radiusX, radiusY, 0, 0, out x, out y);
        double result = VectorUtils2.Atan2Degrees(x, y);
        // A positive input in the lower half comes back negative from Atan2, so 270 yields about
        // -90 and is restored to 270.
        if (result < 0.0 && angle > 0.0)
          result += 360.0;
        return result;
      }
      return angle;
    }
  }
}
