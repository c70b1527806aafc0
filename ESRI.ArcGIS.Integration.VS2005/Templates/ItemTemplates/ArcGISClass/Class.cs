/*
 * Declares an empty COM class with its own GUID and ProgId and no generated class interface.
 */
using System;
using System.Runtime.InteropServices;

namespace $rootnamespace$
{
    [Guid("$guid1$")]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("$rootnamespace$.$safeitemname$")]
    public class $safeitemname$
    {
    }
}
