using System.Reflection;
using System.Runtime.CompilerServices;
using System.Resources;

#if NOT_DNCE
[assembly: AssemblyTitle("DTM2000")]
[assembly: AssemblyDescription("")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyCompany("Example Instruments")]
[assembly: AssemblyProduct("DTM2000")]
[assembly: AssemblyCopyright("Copyright ©  2014 Example Instruments")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyCulture("")]
[assembly: AssemblyVersion("1.0.1.0")]

// DPI library Attributes.
[assembly:Vendor("Example Instruments")]
[assembly:Product("DTM2000")]
[assembly:Release("Stable")]
[assembly:Revision(MajorRev=1, MinorRev=0, Build=0)]
[assembly:Date(Day=30, Month=06, Year=2014)]
[assembly:ObjectGuid("BBD0CF8C-97E3-41EC-A6B7-602FD009E1F8")]
[assembly:NeutralResourcesLanguageAttribute( "en-US" )]
[assembly: LicenseCode("00000000-0000-0000-0000-000000000000")]
#endif
