[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Gardalor.Tests")]
