using System;
using System.IO;

namespace Helpers
{
 /// <summary>
 /// Provides the helper methods for working with exceptions and their exceptions.
 /// </summary>
 public static class ExceptionHelper
 {
  #region Public Static Methods


  /// <summary>
  /// Throws ArgumentException with the specified message regarding the condition: value == 0.
  /// </summary>
  public static void ThrowIfEmptyArray(Array array, string argumentName)
  {
   if (array.Length == 0)
   {
    throw new ArgumentException(string.Format("Array <{0}> is empty.", argumentName));
   }
  }

  /// <summary>
  /// Throws ArgumentException with the specified message.
  /// </summary>
  public static void ThrowIfFalse(bool value, string argumentName)
  {
   if (!value)
   {
    throw new ArgumentException(string.Format("Argument <{0}> is FALSE.", argumentName));
   }
  }

  /// <summary>
  /// Throws a built-in FileNotFoundException with the specified message; 
  /// used to indicate that<see cref="fileName"/> doesn't exist.
  /// </summary>
  public static void ThrowIfFileNotExits(string fileName)
  {
   // File.Exists returns false, and does not throw, for a path that is invalid or inaccessible.
   // Such paths are therefore reported as FileNotFoundException.
   if (!System.IO.File.Exists(fileName))
   {
    throw new FileNotFoundException(string.Format("File not found exception.\nFile Name: {0}.", fileName));
   }
  }

  /// <summary>
  /// Throws ArgumentException with the specified message regarding the condition: value > maxValue.
  /// </summary>
  public static void ThrowIfGreater_Double(double value, double maxValue, string argumentName)
  {
   // Equal values pass. A NaN value or bound makes the comparison false, so it never throws.
   if (value > maxValue)
   {
    throw new ArgumentException(string.Format("Argument <{0}> = {1} is greater than {2}.", argumentName, value, maxValue));
   }
  }

  /// <summary>
  /// Throws ArgumentException with the specified message regarding the condition: value > maxValue.
  /// </summary>
  public static void ThrowIfGreater_Int(int value, int maxValue, string argumentName)
  {
   // Equal to maxValue is accepted. Only strictly greater values throw.
   if (value > maxValue)
   {
    throw new ArgumentException(string.Format("Argument <{0}> is out of bounds.\nShould be less or equal to {1}.", argumentName, maxValue));
   }
  }

  /// <summary>
  /// Throws ArgumentException with the specified message.
  /// </summary>
  public static void ThrowIfInitialized(bool isInitialized, string className)
  {
   // ArgumentException is used for state errors too, so callers cannot tell these apart from
   // bad-argument errors by type.
   if (isInitialized)
   {
    throw new ArgumentException(string.Format("Current instance of <{0}> class has been already initialized.", className));
   }
  }

  /// <summary>
  /// Throws ArgumentException with the specified message regarding the condition: value <minValue.
  /// </summary>
  public static void ThrowIfLess_Double(double value, double minValue, string argumentName)
  {
   // Equal values pass. A NaN value or bound makes the comparison false, so it never throws.
   if (value < minValue)
   {
    throw new ArgumentException(string.Format("Argument <{0}> = {1} is less than {2}.", argumentName, value, minValue));
   }
  }

  /// <summary>
  /// Throws ArgumentException with the specified message.
  /// </summary>
  public static void ThrowIfNotInitialized(bool isInitialized, string className)
  {
   if (!isInitialized)
   {
    throw new ArgumentException(string.Format("Current instance of <{0}> class has NOT been initialized.", className));
   }
  }

  /// <summary>
  /// Throws ArgumentNullException with the specified message regarding the condition: obj == null.
  /// </summary>
  public static void ThrowIfNull(object obj, string argumentName)
  {
   if (obj == null)
   {
    throw new ArgumentNullException(string.Format("Argument <{0}> is NULL.", argumentName));
   }
  }

  /// <summary>
  /// Throws ArgumentNullException or ArgumentException witht the specified message regarding the condition: 
  /// value == null || value == string.Empty.
  /// </summary>
  public static void ThrowIfStringIsNullOrEmpty(string value, string argumentName)
  {
   if (value == null)
   {
    throw new ArgumentNullException(string.Format("String argument <{0}> is NULL.", argumentName));
   }
   if (string.Equals(value, string.Empty))
   {
    throw new ArgumentException(string.Format("String argument <{0}> is empty.", argumentName));
   }
  }

  /// <summary>
  /// Throws ArgumentNullException or ArgumentException with the specified message regarding the condition: 
  /// value == null || value == string.Empty || value blank.
  /// </summary>
  public static void ThrowIfStringIsNullOrEmptyOrBlank(string value, string argumentName)
  {
   // The order matters. Null is rejected before value.Trim() is called, and the empty case is
   // reported separately from the whitespace-only case.
   if (value == null)
   {
    throw new ArgumentNullException(string.Format("String argument <{0}> is NULL.", argumentName));
   }
   if (string.Equals(value, string.Empty))
   {
    throw new ArgumentException(string.Format("String argument <{0}> is empty.", argumentName));
   }
   // Trim removes all Unicode whitespace, so a value made only of tabs or newlines is also
   // reported as blank.
   if (string.Equals(value.Trim(), string.Empty))
   {
    throw new ArgumentException(string.Format("String argument <{0}> is blank.", argumentName));
   }
  }

  /// <summary>
  /// Throws ArgumentException with the specified message.
  /// </summary>
  public static void ThrowIfTrue(bool value, string argumentName)
  {
   if (value)
   {
    throw new ArgumentException(string.Format("Argument <{0}> is TRUE.", argumentName));
   }
  }

  /// <summary>
  /// Throws ArgumentException with the specified message regarding the condition:
  /// the argument<see cref="obj"/> is not an instance of <see cref="requiredType"/>.
  /// </summary>
  public static void ThrowIfTypeMismatch(object obj, Type requiredType, string argumentName)
  {
   // IsInstanceOfType returns false for null, so a null obj always throws. Subclasses and
   // interface implementations of requiredType pass.
   if (!requiredType.IsInstanceOfType(obj))
   {
    throw new ArgumentException(
     string.Format("Argument <{0}> Type mismatch exception.\nArgument Type: {1}\nExpected Type:{2}.",
     argumentName, obj == null ? "NULL" : obj.GetType().FullName, requiredType.FullName));
   }

  }


  #endregion

 }
}
