/*
 * Array helpers and a minimal big-endian integer writer. The jagged-array helpers allocate every
 * row up front. The two converters copy element by element between byte and sbyte, keeping each
 * bit pattern. MAXBUFFER is the chunk size getFileAsBytes reads with.
 */
using System.IO;

namespace Bionic
{
    public class Utilities
    {
        public const int MAXBUFFER = 256;

        /// <summary>
        /// Makes size0 rows of size1 zeros each, so no row is null.
        /// </summary>
        public static int[][] create2DJaggedIntegerArray(int size0, int size1)
        {
            int[][] temp = new int[size0][];
            for (int i = 0; i < size0; i++) {
                temp[i] = new int[size1];
            }
            return temp;
        }

        public static short[][] create2DJaggedShortArray(int size0, int size1)
        {
            short[][] temp = new short[size0][];
            for (int i = 0; i < size0; i++) {
                temp[i] = new short[size1];
            }
            return temp;
        }

        public static sbyte[][] create2DJaggedSByteArray(int size0, int size1)
        {
            sbyte[][] temp = new sbyte[size0][];
            for (int i = 0; i < size0; i++) {
                temp[i] = new sbyte[size1];
            }
            return temp;
        }

        /// <summary>
        /// In the default unchecked context 200 becomes -56, and the reverse converter turns it
        /// back into 200.
        /// </summary>
        public static sbyte[] convertByteArrayToSByteArray(byte[] invar)
        {
            sbyte[] outvar = new sbyte[invar.Length];
            for (int i = 0; i < invar.Length; i++) {
                outvar[i] = (sbyte) invar[i];
            }
            return outvar;
        }

        public static byte[] convertSByteToByteArray(sbyte[] invar)
        {
            byte[] outvar = new byte[invar.Length];
            for (int i = 0; i < invar.Length; i++) {
                outvar[i] = (byte) invar[i];
            }
            return outvar;
        }
        private static char[] buffer = new char[MAXBUFFER];
    }

    internal class DataOutputStream
    {
        private Stream mStream;

        public DataOutputStream(Stream ous)
        {
            mStream = ous;
        }

        /// <summary>
        /// Writes the most significant byte first, the order DataInputStream.readInt expects, so
        /// 258 is written as 0, 0, 1, 2.
        /// </summary>
        public void writeInt(int v)
        {
            byte[] writeBuffer = new byte[4];
            writeBuffer[0] = (byte)((v >> 24) & 0xFF);
            writeBuffer[1] = (byte)((v >> 16) & 0xFF);
            writeBuffer[2] = (byte)((v >> 8) & 0xFF);
            writeBuffer[3] = (byte)((v >> 0) & 0xFF);
            mStream.Write(writeBuffer, 0, 4);
        }

        public void close() {
            mStream.Close();
        }
    }
}
