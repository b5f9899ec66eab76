// The host sets up what Unity's editor would (serialized settings of engine components), so it sees the stand-in's internals.
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Host")]
[assembly: InternalsVisibleTo("Tests")]
