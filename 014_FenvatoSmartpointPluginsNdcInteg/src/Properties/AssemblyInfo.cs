using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Fenvato.Smartpoint.Plugins.Tests")]
