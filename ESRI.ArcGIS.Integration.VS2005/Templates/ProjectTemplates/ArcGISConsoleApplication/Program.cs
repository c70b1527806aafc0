/*
 * Declares a console program entry point whose Main runs no code.
 */
using System;

namespace $safeprojectname$
{
    class Program
    {
        static void Main(string[] args)
        {
        }
    }
}
