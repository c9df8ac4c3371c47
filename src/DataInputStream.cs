/*
 * Reads big-endian numbers, raw bytes and length-prefixed UTF-8-style strings from a wrapped
 * stream or a manifest resource. Each call pulls bytes straight from the stream in order, so
 * callers must read fields in exactly the order they were written. End of stream is not reported
 * separately; the -1 from ReadByte flows into the results.
 */
using System;
using System.IO;
using System.Text;
using System.Reflection;

namespace Bionic
{
    internal class DataInputStream
    {
        private const int MAXBUFFER = 256;
        public const int CHAR_SPACE = ' ';
        protected const int MASK1BIT = 0x80;
        protected const int MASK2BIT = 0xC0;
        protected const int MASK3BIT = 0xE0;
        protected const int MASK4BIT = 0xF0;

        private Stream mStream;
        private char[] buffer = new char[MAXBUFFER];

        public DataInputStream(Stream ins)
        {
            mStream = ins;
        }

        /// <summary>
        /// A missing resource leaves the stream null, and every later read then throws.
        /// </summary>
        public DataInputStream(string resName)
        {
            mStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resName);
        }

        /// <summary>
        /// Past the end of the stream this gives -1, the same as a 0xFF byte.
        /// </summary>
        public sbyte readByte()
        {
            return (sbyte) mStream.ReadByte();
        }

        public int read()
        {
            return mStream.ReadByte();
        }

        /// <summary>
        /// May fill fewer than b.Length bytes; returns the count read, which is 0 at end of stream
        /// rather than -1.
        /// </summary>
        public int read(sbyte[] b) 
        {
            byte[] temp = new byte[b.Length];
            int ret = mStream.Read(temp, 0, b.Length);
            for (int i = 0; i < ret; i++) {
                b[i] = (sbyte) temp[i];
            }
            return ret;
        }

        /// <summary>
        /// High byte first: 0x12, 0x34 give 0x1234, and 0xFF, 0xFE give -2 after the cast.
        /// </summary>
        public short readShort()
        {
            return (short)(mStream.ReadByte() << 8 |
                           mStream.ReadByte());
        }

        public ushort readUnsignedShort()
        {
            return (ushort)((mStream.ReadByte() & 0xFF) << 8 |
                            (mStream.ReadByte() & 0xFF));
        }

        /// <summary>
        /// Adding the shifted bytes equals OR-ing them because each is 0 to 255, and a first byte
        /// of 0x80 or more gives a negative result. Bytes 0, 0, 1, 2 give 258.
        /// </summary>
        public int readInt()
        {
            return ((mStream.ReadByte() << 24) +
                    (mStream.ReadByte() << 16) +
                    (mStream.ReadByte() << 8) +
            mStream.ReadByte());
        }

        /// <summary>
        /// Reads a two-byte byte count, then decodes one-, two- and three-byte sequences until that
        /// many bytes are used; 0xC3, 0xA9 gives (0x03 &lt;&lt; 6) | 0x29 = 0xE9. A bad
        /// continuation byte, an unexpected lead byte or the end of stream returns null rather than
        /// a partial string.
        /// </summary>
        public string readUTF()
        {
            StringBuilder str = new StringBuilder();
            try {

                ushort utflen = readUnsignedShort();
                ushort count = 0;

                while (count < utflen) {
                    int c = mStream.ReadByte();
                    if ((c & MASK1BIT) == 0) {
                        str.Append((char) c);
                        count++;
                    }
                    else {
                        int char2; 
                        if ((c & MASK3BIT) == MASK2BIT) {
                            
                            if (((char2 = mStream.ReadByte()) & MASK2BIT) == MASK1BIT) {
                                str.Append((char) (((c & 0x1F) << 6) | 
                                                    (char2 & 0x3F)));
                                count += 2;
                            }
                            else {
                                str = null;
                                break;
                            }
                        }
                        else if ((c & MASK4BIT) == MASK3BIT) {
                            // 3 byte code
                            if (((char2 = mStream.ReadByte()) & MASK2BIT) == MASK1BIT) {
                                int char3;
                                if (((char3 = mStream.ReadByte()) & MASK2BIT) == MASK1BIT) {
                                    str.Append((char) (((c & 0x0F) << 12) | 
                                                ((char2 & 0x3F) << 6) | (char3 & 0x3F)));
                                    count += 3;
                                }
                                else {
                                    str = null;
                                    break;
                                }
                            }
                            else {
                                str = null;
                                break;
                            }
                        }
                        else {
                            str = null;
                            break;
                        }
                    }
                }
            }
            catch (Exception) {
                return null;
            }
            return str == null ? null : str.ToString();
        }

        /// <summary>
        /// Needs a stream that supports Length and Position.
        /// </summary>
        public int available()
        {
            return (int) (mStream.Length - mStream.Position);
        }

        public void close() {
            mStream.Close();
        }
    }
}
