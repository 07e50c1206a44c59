using System.Linq;

namespace CYVANO.Converter.GenFormat
{
    /// <summary>
    /// CYVANO.Converter.GenFormat.exe &lt;schema&gt; &lt;product[,product...]&gt; &lt;output folder&gt;
    /// </summary>
    static class Program
    {
        static void Main(string[] args)
        {
            CreateFormat.Create(args[0], args[1].Split(',').ToList(), args[2]);
        }
    }
}
