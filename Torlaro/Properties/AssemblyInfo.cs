using System.Runtime.CompilerServices;

// The tests reach the rules that the screens keep internal.
[assembly: InternalsVisibleTo("Torlaro.Tests")]
