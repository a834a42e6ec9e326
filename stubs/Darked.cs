// Stand-in for the Darked application, the maker's program that can't be had here.
// The launcher only reads the version of bin/Darked.exe, so this one does nothing.
[assembly: System.Reflection.AssemblyVersion("1.0.0.0")]

class Darked
{
    static void Main() { }
}
