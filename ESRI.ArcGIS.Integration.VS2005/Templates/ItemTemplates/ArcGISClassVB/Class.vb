' Declares an empty class exposed to COM through ComClass and ProgId.
Imports System.Runtime.InteropServices

<ComClass("$guid1$", "$guid2$", "$guid3$"), ProgId("$rootnamespace$.$safeitemname$")> _
Public Class $safeitemname$

End Class
