/*
 * Console entry point that creates a GPAssemblyBuilderImpl and passes it the unmodified
 * command-line arguments to run.
 */
using System;
using GPAssemblyBuilderLib;

namespace GPAssemblyBuilder
{
    internal class GPAssemblyBuilder
    {
        [STAThread]
        static void Main(string[] args)
        {
            GPAssemblyBuilderImpl xAsmBuilder = new GPAssemblyBuilderImpl();

            xAsmBuilder.ExecuteFromCommandLineArgs(args);
        }
    }
}
