using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("OfficeToolPlus.Tests")]
