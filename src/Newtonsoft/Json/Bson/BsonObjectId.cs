/*
 * Holds the raw bytes of a BSON ObjectId and rejects a null array or any length other than 12.
 */
using System;
using Newtonsoft.Json.Utilities;

namespace Newtonsoft.Json.Bson
{
  public class BsonObjectId
  {
    public byte[] Value { get; private set; }

    public BsonObjectId(byte[] value)
    {
      if (value == null) throw new ArgumentNullException("value");

      if (value.Length != 12)
        throw new Exception("An ObjectId must be 12 bytes");

      Value = value;
    }
  }
}
