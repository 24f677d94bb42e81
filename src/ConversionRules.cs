/*
 * Converts long, int and short values to and from big-endian byte arrays, with the most
 * significant byte first. It also reads ints, shorts and strings with a one-byte length prefix out
 * of a larger buffer at an offset. Each Get* reader copies a slice and passes it to the matching
 * Bytes-to-value method.
 */
using System.Text;

public static class ConversionRules
{
    public static byte[] LongToBytes(long l)
    {
        byte[] result = new byte[8];
        // The low byte goes to the last slot; the arithmetic shift keeps negatives exact, so -1
        // gives eight 0xFF bytes.
        for (int i = 7; i >= 0; i--)
        {
            result[i] = (byte) (l & 0xFF);
            l >>= 8;
        }
        return result;
    }

    public static long BytesToLong(byte[] b)
    {
        long result = 0;
        for (int i = 0; i < 8; i++)
        {
            result <<= 8;
            result |= (b[i] & 0xFF);
        }
        return result;
    }

    public static byte[] IntToBytes(int l)
    {
        byte[] result = new byte[4];
        // IntToBytes(258) yields {0,0,1,2}.
        for (int i = 3; i >= 0; i--)
        {
            result[i] = (byte)(l & 0xFF);
            l >>= 8;
        }
        return result;
    }

    public static int BytesToInt(byte[] b)
    {
        int result = 0;
        // Only the first four bytes are read and a shorter array throws; {0,0,1,2} gives 258.
        for (int i = 0; i < 4; i++)
        {
            result <<= 8;
            result |= (b[i] & 0xFF);
        }
        return result;
    }

    public static byte[] ShortToBytes(short l)
    {
        byte[] result = new byte[2];
        for (int i = 1; i >= 0; i--)
        {
            result[i] = (byte)(l & 0xFF);
            l >>= 8;
        }
        return result;
    }

    public static short BytesToShort(byte[] b)
    {
        short result = 0;
        for (int i = 0; i < 2; i++)
        {
            result <<= 8;
            result |= (short)(b[i] & 0xFF);
        }
        return result;
    }

    public static int GetIntFromBytes(byte[] arrBytes, int offset)
    {
        byte[] b = new byte[4];
        for (int i = 0; i < b.Length;  i++)
        {
            b[i] = arrBytes[i + offset];
        }
        return BytesToInt(b);
    }

    public static short GetShortFromBytes(byte[] arrBytes, int offset)
    {
        byte[] b = new byte[2];
        for (int i = 0; i < b.Length; i++)
        {
            b[i] = arrBytes[i + offset];
        }
        return BytesToShort(b);
    }

    public static string GetShortStringFromBytes(byte[] arrBytes, ref int offset)
    {
        // Example: {3,'a','b','c'} at offset 0 returns "abc" and leaves offset at 4, ready for the
        // next field. Lengths are limited to 255 bytes.
        byte len = arrBytes[offset];
        ++offset;
        byte[] textBytes = new byte[len];
        for (int i = 0; i < len; i++)
        {
            textBytes[i] = arrBytes[i + offset];
        }
        offset += len;
        return Encoding.UTF8.GetString(textBytes);
    }
}
