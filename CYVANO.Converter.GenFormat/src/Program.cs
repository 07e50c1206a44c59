/*
 * Checks for three arguments and returns 2 when fewer are given, then splits the second at commas
 * into a product list and hands schema, products and output folder to CreateFormat.Create.
 */
using System;
using System.Linq;

namespace CYVANO.Converter.GenFormat
{
    /// <summary>
    /// CYVANO.Converter.GenFormat.exe &lt;schema&gt; &lt;product[,product...]&gt; &lt;output folder&gt;
    /// </summary>
    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length < 3)
            {
                Console.Error.WriteLine("Usage: CYVANO.Converter.GenFormat.exe <schema> <product[,product...]> <output folder>");
                return 2;
            }

            CreateFormat.Create(args[0], args[1].Split(',').ToList(), args[2]);
            return 0;
        }
    }
}
