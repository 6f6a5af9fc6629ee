using System.Reflection;
[assembly: AssemblyFileVersionAttribute("1.0.1.0")]
