using System;
using System.IO;
using System.Security;
using System.Xml;
using System.Xml.Serialization;

namespace Helpers
{
 /// <summary>
 /// Provides a static helper methods necessary for the objects XML-serialization and deserialization.
 /// </summary>
 public static class SerializeHelper
 {
  #region Constants


  private const string DESERIALIZATION_EXCEPTION_MESSAGE = "Exception occured while deserializing.";

  private const string SERIALIZATION_EXCEPTION_MESSAGE = "Exception occured while serializing.";


  #endregion


  #region Public Static Methods


  /// <summary>
  /// Deserializes an object from the specified XML-file and returns its as an object of the specified type.
  /// </summary>
  /// <typeparam name="T">
  /// Type of the target object; the source XML-file should be serialized exactly from the object of this type.
  /// </typeparam>
  /// <param name="fileName">
  /// Path and the name of the source XML-file.
  /// </param>
  /// <exception cref="System.ArgumentException">
  /// fileName == null || fileName == string.Empty || fileName contains blank chars only.
  /// </exception>
  /// <exception cref="System.IO.FileNotFoundException">
  /// File with the name specified by the argument <paramref name="fileName"/> doesn't exit.
  /// </exception>
  /// <exception cref="System.InvalidOperationException">
  /// Incorrect deserialization.
  /// </exception>
  /// <returns>Deserialized object.</returns>
  public static T DeserializeFromXMLFile<T>(string fileName)
   where T : class
  {
   // the arguments sanity check
   ExceptionHelper.ThrowIfStringIsNullOrEmptyOrBlank(fileName, "fileName");
   // These checks run before the try block, so their exceptions reach the caller unwrapped. If the
   // file disappears between this check and the open below, the resulting IOException is wrapped
   // instead.
   ExceptionHelper.ThrowIfFileNotExits(fileName);


   // try to deserialize
   try
   {
    // open file stream
    using (System.IO.FileStream fileStream =
     new System.IO.FileStream(fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read))
    {
     // deserialize from the file stream
     return DeserializeFromXMLStream<T>(fileStream);
    }
   }

   // if exceptions accurs while accessing file
   catch (ArgumentException error)
   {
    // Only file-access exception types are wrapped here. The InvalidOperationException from a
    // failed XmlSerializer read is not caught and propagates as it is.
    throw new InvalidOperationException(DESERIALIZATION_EXCEPTION_MESSAGE, error);
   }
   catch (NotSupportedException error)
   {
    throw new InvalidOperationException(DESERIALIZATION_EXCEPTION_MESSAGE, error);
   }
   catch (SecurityException error)
   {
    throw new InvalidOperationException(DESERIALIZATION_EXCEPTION_MESSAGE, error);
   }
   catch (IOException error)
   {
    throw new InvalidOperationException(DESERIALIZATION_EXCEPTION_MESSAGE, error);
   }
  }

  /// <summary>
  /// Deserializes an object from the specified stream and returns its as an object of the specified type.
  /// </summary>
  /// <typeparam name="T">
  /// Type of the target object; the source text from specified stream should represent the object of this type.
  /// </typeparam>
  /// <param name="stream">
  /// The source of the serialized object.
  /// </param>
  /// <exception cref="System.ArgumentNullException">
  /// stream == null.
  /// </exception>
  /// <exception cref="System.InvalidOperationException">
  /// Incorrect deserialization.
  /// </exception>
  /// <returns>Deserialized object.</returns>
  public static T DeserializeFromXMLStream<T>(System.IO.Stream stream)
   where T : class
  {
   // the arguments sanity check
   ExceptionHelper.ThrowIfNull(stream, "stream");


   // create the serializer to deserialize the object from the specified stream
   System.Xml.Serialization.XmlSerializer serializer = new XmlSerializer(typeof(T));

   // allocate the stream reader
   StreamReader streamReader = new StreamReader(stream);

   // read without document type definitions and external resources
   XmlReader xmlReader = XmlReader.Create(streamReader,
    new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null });

   // deserialize the object from the target stream
   return serializer.Deserialize(xmlReader) as T;
  }

  /// <summary>
  /// XMLSerializes the specified object to file.
  /// </summary>
  /// <typeparam name="T">
  /// Type of the serialized object.
  /// </typeparam>
  /// <param name="obj">
  /// Object to serialize.
  /// </param>
  /// <param name="fileName">
  /// The target file name.
  /// </param>
  /// <exception cref="System.ArgumentNullException">
  /// obj == null.
  /// </exception>
  /// <exception cref="System.ArgumentException">
  /// fileName == null || fileName == string.Empty || fileName contains blank chars only.
  /// </exception>
  public static void SerializeToXMLFile<T>(T obj, string fileName)
   where T : class
  {
   // the arguments sanity check
   ExceptionHelper.ThrowIfNull(obj, "obj");
   // The argument checks sit outside the try block, so the ArgumentException they raise is not
   // turned into an InvalidOperationException by the handlers below.
   ExceptionHelper.ThrowIfStringIsNullOrEmptyOrBlank(fileName, "fileName");


   // try to serialize
   try
   {
    // open file stream for writing
    using (System.IO.FileStream fileStream = new System.IO.FileStream(fileName, System.IO.FileMode.Create))
    {
     // serialize to the file stream
     SerializeToXMLStream<T>(obj, fileStream);
    }
   }

   // if exceptions accurs while accessing file
   catch (ArgumentException error)
   {
    // ArgumentException here can only come from the FileStream constructor, for example an invalid
    // path, because the argument checks have already passed.
    throw new InvalidOperationException(SERIALIZATION_EXCEPTION_MESSAGE, error);
   }
   catch (NotSupportedException error)
   {
    throw new InvalidOperationException(SERIALIZATION_EXCEPTION_MESSAGE, error);
   }
   catch (SecurityException error)
   {
    throw new InvalidOperationException(SERIALIZATION_EXCEPTION_MESSAGE, error);
   }
   catch (IOException error)
   {
    throw new InvalidOperationException(SERIALIZATION_EXCEPTION_MESSAGE, error);
   }
  }

  /// <summary>
  /// Serializes the specified object to the specified stream.
  /// </summary>
  /// <typeparam name="T">
  /// Type of the serialized object.
  /// </typeparam>
  /// <param name="obj">
  /// Object to serialize.
  /// </param>
  /// <param name="stream">
  /// The stream for the serialized object storage.
  /// </param>
  /// <exception cref="System.ArgumentNullException">
  /// obj == null || stream == null.
  /// </exception>
  public static void SerializeToXMLStream<T>(T obj, System.IO.Stream stream)
   where T : class
  {
   // the arguments sanity check
   ExceptionHelper.ThrowIfNull(obj, "obj");
   // The stream is neither closed nor disposed here. Ownership stays with the caller, and
   // SerializeToXMLFile disposes its own FileStream.
   ExceptionHelper.ThrowIfNull(stream, "stream");


   // create the serializer for the specified object
   System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(T));

   // allocate the stream writer
   StreamWriter streamWriter = new StreamWriter(stream);

   // serialize object to the specified stream
   serializer.Serialize(streamWriter, obj);
  }


  #endregion

 }
}
