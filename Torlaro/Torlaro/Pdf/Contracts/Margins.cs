/*
 * Four page margins of one caller-chosen type, such as float in render options.
 */
namespace Torlaro.Pdf.Contracts
{
   
    public class Margins<T>
    {
        public T Top { get; set; }

        public T Right { get; set; }

        public T Left { get; set; }

        public T Bottom { get; set; }
    }

}
