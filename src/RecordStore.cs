using System;
using System.IO; 
using System.Reflection;

namespace Bionic
{
    /// <summary>
    /// Keeps all data in a single file in the program directory. Record ids are accepted but never
    /// used to pick data.
    /// </summary>
    internal class RecordStore
    {
        private string recordStoreName;
        private FileStream fileStream;
        /// <summary>
        /// This is static and set by every constructor. deleteRecordStore depends on at least one
        /// instance having been created first.
        /// </summary>
        private static string applicationDirectory;

        public RecordStore(string recordStoreName)
        {
            // We don't operate on a .NET DataSet so
            // we don't require the XML Schema, and the name
            // property is basic, we just save it. 
            Assembly myAssembly   = Assembly.GetExecutingAssembly();
            // The path of the first module, which is the program file itself.
            string applicationExe = myAssembly.GetModules()[0].FullyQualifiedName;
            applicationDirectory  = Path.GetDirectoryName(applicationExe);

            // verify that we have a '\\' at the end of the applicationDirectory string
            if (!applicationDirectory.EndsWith("\\" ))
            {
	            // A trailing separator is needed because paths are built by plain string
	            // concatenation.
	            applicationDirectory += "\\";
            }

            this.recordStoreName = recordStoreName;
        }

        /// <summary>
        /// Before any RecordStore exists, applicationDirectory is null, so the file name is taken
        /// relative to the working directory.
        /// </summary>
        public static void deleteRecordStore(string recordStoreName)
        {
            // The record store lives in the application directory
            File.Delete(applicationDirectory + recordStoreName);
        }
     
        /// <summary>
        /// With createIfNecessary false, a missing file makes the FileStream constructor throw
        /// FileNotFoundException.
        /// </summary>
        public static RecordStore openRecordStore(string recordStoreName, bool createIfNecessary)
        {
            // Create a record store, no other work needs to be done. 
            // It is created in open mode so we can start using it right away...
            RecordStore recordStore = new RecordStore(recordStoreName);
            try
            {
                if (createIfNecessary)
                {
                    recordStore.fileStream = new FileStream(applicationDirectory + recordStoreName, FileMode.OpenOrCreate, FileAccess.ReadWrite);
                }
                else
                {
                    recordStore.fileStream = new FileStream(applicationDirectory + recordStoreName, FileMode.Open, FileAccess.ReadWrite);
                }
            }
            catch (Exception)
            {
                // A bare rethrow keeps the original stack trace for the caller.
                throw;
            }

            return recordStore;
 
        }
     
     
        /// <summary>
        /// Releases the file handle. Another open of the same file can conflict until this is
        /// called.
        /// </summary>
        public void closeRecordStore()
        {
            // free the handle that we are using to manipulate the file. 
            fileStream.Close();
        }
     
     
        /// <summary>
        /// Writes at the current stream position. Nothing is truncated, and the result is always 0.
        /// </summary>
        public int addRecord(sbyte[] data, int offset, int numBytes)
        {
            // If we've called it correctly, the fileStream 
            // handle will not be null since we opened it from 
            // openRecordStore()

            if (fileStream == null)
            {
                return 0;
            }

            // start writing out the data
            for (int i = offset; i < offset + numBytes; i++)
            {
               // Each sbyte is reinterpreted as a byte, so -1 is written as 255.
               fileStream.WriteByte((byte)data[i]);
            }
            
            return 0;
        }
     
     
        /// <summary>
        /// Ignores recordId and overwrites bytes starting at the current position; the file ends
        /// after them.
        /// </summary>
        public void setRecord(int recordId, sbyte[] newData, int offset, int numBytes)
        {

            // If we've called it correctly, the fileStream 
            // handle will not be null since we opened it from 
            // openRecordStore()
            if (fileStream == null)
            {
                return;
            }


            // start writing out the data to the file stream 
            for (int i = offset; i < offset + numBytes; i++)
            {
               fileStream.WriteByte((byte)newData[i]);
            }
            fileStream.SetLength(fileStream.Position);

        }
     
     
        /// <summary>
        /// Returns the whole file as a single record, and leaves the position at the end of the
        /// file.
        /// </summary>
        public sbyte[] getRecord(int recordId)
        {
            // If we've called it correctly, the fileStream 
            // handle will not be null since we opened it from 
            // openRecordStore(). 
            if (fileStream == null)
            {
                return null;
            }

            // start from the beginning of the file
            fileStream.Seek(0, SeekOrigin.Begin);

            // allocate a buffer that is enough to hold the 
            // whole file in memory. 
            sbyte[] buffer = new sbyte[fileStream.Length];


            // read in the whole file stream data from 
            // file stream. 
            for (int i = 0; i < fileStream.Length; i++)
            {
                buffer[i] = (sbyte)fileStream.ReadByte();
            }

            return buffer;
        }
     
     
        public int getNumRecords()
        {

            // If we've called it correctly, the fileStream 
            // handle will not be null since we opened it from 
            // openRecordStore()
            if (fileStream == null)
            {
                return 0;
            }

            // Reports one record whenever the file is open, even if the file is empty.
            return 1;
        }
     
     
        /// <summary>
        /// Reads from the start of the file into buffer, beginning at offset. The count is capped
        /// by the file length.
        /// </summary>
        public int getRecord(int recordId, sbyte[] buffer, int offset)
        {
            // Check the file stream value, it will be 
            // initialized if we are in the correct state. 
            if (fileStream == null)
            {
                return 0;
            }

            // Reset our file pointer to the beginning of the file, 
            // since we don't really support splitting it with 
            // multiple long recordIds. 
            fileStream.Seek(0, SeekOrigin.Begin);

            // Example: with a buffer of 100, an offset of 10 and a 50-byte file, 90 is capped to
            // 50.
            int buffLength = buffer.Length - offset;

            if( buffLength > (int)fileStream.Length )
            {
                buffLength = (int)fileStream.Length;
            }

            for( int i = offset, numBytes = offset + buffLength; i < numBytes; i++)
            {
                buffer[i] = (sbyte)fileStream.ReadByte();
            }

            // The number of bytes copied, which is not the full file size if the buffer was
            // smaller.
            return buffLength;
        }     
    }
}
