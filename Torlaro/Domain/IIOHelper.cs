using System.IO;

namespace Domain
{
    public interface IIOHelper
    {
        /// <summary>  Writes a stream to a specified location </summary>
        /// <param name="stream">  The stream to write to the file</param>
        /// <param name="path">  The physical path to write the stream to</param>
        void WriteStreamToFile(Stream stream, string path);
    }
}
