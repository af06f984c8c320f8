/*
 * Fills a HAD control from nine positional arguments, runs it, and returns 0, or 1 when Process
 * throws, after printing the exception's type name and message to standard error. Too few
 * arguments, or a non-numeric period or year, throws before the try and so ends the program
 * unhandled.
 */
using System;
using System.IO;
using QUATEVIA.API.Joins;

namespace Example
{
    /// <summary>
    /// Runs one control on the given files:
    /// had|export Finess Period Year RapssFile TraFile AnoFile LegFile ResultFile
    /// and prints the files it wrote.
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            // Any first argument other than exactly "export" selects HadController.
            IHadController control = args[0] == "export" ? (IHadController)new HadExportControl() : new HadController();
            control.Finess = args[1];
            control.Period = int.Parse(args[2]);
            control.Year = int.Parse(args[3]);
            control.RapssFile = args[4];
            control.TraFile = args[5];
            control.AnoFile = args[6];
            control.LegFile = args[7];
            control.ResultFile = args[8];
            int code = 0;
            try
            {
                control.Process();
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e.GetType().Name + ": " + e.Message);
                code = 1;
            }
            // These are listed even after a failure, since a run can write its reports before it
            // throws.
            foreach (string file in new[] { control.ResultFile, control.ResultFile + "2", control.RapssFile + "2" })
            {
                if (File.Exists(file))
                    Console.WriteLine(file);
            }
            return code;
        }
    }
}
