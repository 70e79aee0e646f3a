using System;

namespace Helpers
{
 /// <summary>
 /// Provides helper methods for mathematical calculations.
 /// </summary>
 public static class MathHelper
 {
  #region Public Static Methods


  /// <summary>
  /// Provides the example of the "double IsEqualZero" assertion approach.
  /// </summary>
  public static bool DoubleEqualsZero(double value)
  {
   // Inherits the exact-zero rule of DoublesAreEqual, so a tiny value such as 1e-300 is not
   // treated as zero.
   return DoublesAreEqual(value, 0);
  }

  /// <summary>
  /// Checks whether the difference between the two specified values is smaller than the Epsilon.
  /// </summary>
  public static bool DoublesAreEqual(this double v1, double v2)
  {
   // double.Epsilon is the smallest positive double, so this holds only when the difference is
   // exactly zero. Any NaN argument always gives false.
   return (Math.Abs(v1 - v2) < double.Epsilon);
  }

  /// <summary>
  /// Gets the next random double.
  /// </summary>
  public static double GetRandomNext_Double()
  {
   System.Threading.Thread.Sleep(1);

   return _rndGenerator.NextDouble();
  }

  /// <summary>
  /// Gets the next random int less than specified value.
  /// </summary>
  public static int GetRandomNext_Int(int maxValue)
  {
   System.Threading.Thread.Sleep(1);

   // The result lies in [0, maxValue). A negative maxValue makes Random.Next throw
   // ArgumentOutOfRangeException.
   return _rndGenerator.Next(maxValue);
  }

  /// <summary>
  /// Swaps the arguments if the values do not match the literal "min is less than or equal to max" condition.
  /// </summary>
  public static bool NormalizeMinMax_Double(ref double min, ref double max)
  {
   // check whether values swap is required
   if (min <= max)
   {
    // Returns whether a swap took place. Equal values are not swapped.
    return false;
   }

   // store mix value
   double temp = min;

   // set min to max
   min = max;

   // set max to min
   max = temp;

   return true;
  }

  /// <summary>
  /// Swaps the arguments if the values do not match the literal "min is less than or equal to max" condition.
  /// </summary>
  public static bool NormalizeMinMax_Float(ref float min, ref float max)
  {
   // check whether values swap is required
   if (min <= max)
   {
    return false;
   }

   // store mix value
   float temp = min;

   // set min to max
   min = max;

   // set max to min
   max = temp;

   return true;
  }

  /// <summary>
  ///  Swaps the arguments if the values do not match the literal "min is less than or equal to max" condition.
  /// </summary>
  public static bool NormalizeMinMax_Int(ref int min, ref int max)
  {
   // check whether values swap is required
   if (min <= max)
   {
    return false;
   }

   // store mix value
   int temp = min;

   // set min to max
   min = max;

   // set max to min
   max = temp;

   return true;
  }

  /// <summary>
  /// Returns the specified value, but not less that min, and not greater then max.
  /// </summary>
  public static double Trim_Double(this double value, double min, double max)
  {
   // Bounds are not reordered here. If min > max, values below min return min and values above it
   // return max.
   if (value < min)
   {
    return min;
   }
   else if (value > max)
   {
    return max;
   }
   else
   {
    return value;
   }
  }

  /// <summary>
  /// Returns the specified value, but not less that min, and not greater then max.
  /// </summary>
  public static float Trim_Float(float value, float min, float max)
  {
   if (value < min)
   {
    return min;
   }
   else if (value > max)
   {
    return max;
   }
   else
   {
    return value;
   }
  }

  /// <summary>
  /// Returns the specified value, but not less that min, and not greater then max.
  /// </summary>
  public static int Trim_Int(int value, int min, int max)
  {
   if (value < min)
   {
    return min;
   }
   else if (value > max)
   {
    return max;
   }
   else
   {
    return value;
   }
  }

  /// <summary>
  /// Returns true if the specified value is between min and max.
  /// </summary>
  public static bool ValueIsBetween_Double(double value, double min, double max)
  {
   double v1 = min;
   double v2 = max;
   // Works on copies, so the caller's min and max are left unchanged and may be passed in either
   // order.
   NormalizeMinMax_Double(ref v1, ref v2);

   // Inclusive at the lower bound and exclusive at the upper one. For example, with min 5 and max
   // 1 the bounds become 1..5, so 1 and 3 give true and 5 gives false.
   return DoublesAreEqual(v1, value) || ((v1 < value) && (value < v2));
  }

  /// <summary>
  /// Returns ture if the specified value is even.
  /// </summary>
  public static bool ValueIsEven_Int(int value)
  {
   // In C# the remainder keeps the sign of the dividend, so -3 % 2 is -1. The check against zero
   // is still correct for negative input.
   return (value % 2 == 0);
  }

  #endregion


  #region Private Static Properties


  /// <summary>
  /// A single generator is shared by both random methods, so their values come from one sequence.
  /// </summary>
  private static readonly Random _rndGenerator = new Random();


  #endregion

 }
}
